/*
 * A single nori sheet lying in the world that reacts to what the player holds. Another sheet
 * merges with it into a new stack of 2. A held stack gains it as one more sheet, up to its cap. A
 * held bag drops sheets onto it to form a stack. An incomplete onigiri gets wrapped with it. In
 * each successful case this sheet is destroyed.
 */
using System;
using UnityEngine;

public class NoriSheet : InteractableBase
{
	private ItemStatus itemStatus;

	private void Awake()
	{
		itemStatus = GetComponent<ItemStatus>();
	}

	public override void OnPointed(GrabbableItem grabbedItem)
	{
		base.OnPointed(grabbedItem);
		itemStatus.InteractKeyIfItemGrabbed = "";
		if (grabbedItem == null)
		{
			return;
		}
		if (grabbedItem.GetComponent<NoriSheet>() != null)
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
		}
		// This check runs after the sheet check, so the wrap guide wins when an item has both
		// components.
		if (grabbedItem.TryGetComponent<BaseOnigiri>(out var onigiri) && !onigiri.isComplete)
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.wrap";
		}
	}

	public override void Interact(GrabbableItem grabbedItem)
	{
		base.Interact(grabbedItem);
		if (grabbedItem == null)
		{
			return;
		}
		if (grabbedItem.TryGetComponent<NoriSheet>(out var _))
		{
			grabbedItem.Destroy();
			GameObject newStack = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.noriStackPf, base.transform.position, base.transform.rotation);
			newStack.GetComponent<NoriStack>().SetAmount(2);
			newStack.GetComponent<NoriStack>().PlayPutInSound();
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (grabbedItem.TryGetComponent<NoriStack>(out var heldStack))
		{
			// A stack already at its tool-data maximum rejects the sheet with a message.
			if (heldStack.CurrentAmount >= heldStack.MaxAmount)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"), true);
				return;
			}
			heldStack.AddAmount(1);
			grabbedItem.DisableRelease(0.06f);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (grabbedItem.TryGetComponent<NoriBag>(out var bag))
		{
			// An empty bag is ignored and the sheet stays.
			if (bag.CurrentAmount <= 0)
			{
				return;
			}
			GameObject newStack = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.noriStackPf, base.transform.position, base.transform.rotation);
			// The new stack counts this sheet plus as many bag sheets as fit: a bag of 7 with a
			// maximum of 5 gives 5, and the bag loses 4.
			int sheetCount = Mathf.Min(bag.CurrentAmount + 1, newStack.GetComponent<ToolItemBase>().ToolData.maxAmount);
			newStack.GetComponent<NoriStack>().SetAmount(sheetCount);
			// Subtracts sheetCount minus the one sheet already on the table.
			bag.AddAmount(-sheetCount + 1);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(newStack.GetComponent<GrabbableItem>().releaseSound);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			if (!grabbedItem.TryGetComponent<BaseOnigiri>(out var onigiri))
			{
				return;
			}
			// A completed onigiri is left alone.
			if (onigiri.isComplete)
			{
				return;
			}
			// The onigiri takes the sheet, release is disabled for 0.06 seconds, and this sheet is
			// destroyed.
			onigiri.SetNori();
			grabbedItem.DisableRelease(0.06f);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
