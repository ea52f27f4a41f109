/*
 * An empty metal tray that stacks with other trays or is filled with a held ingredient. Interact
 * turns two loose trays into a stack of 2, adds itself to a held tray stack that has room, or
 * gives way to a filled-tray prefab holding the ingredient. In every successful case this tray
 * object is destroyed. OnPointed shows guide keys for the tray and ingredient cases.
 */
using UnityEngine;

public class MetalTray : InteractableBase
{
	private ItemStatus itemStatus;

	private void Awake()
	{
		itemStatus = GetComponent<ItemStatus>();
	}

	public override void OnPointed(GrabbableItem playerGrabbedItem)
	{
		base.OnPointed(playerGrabbedItem);
		itemStatus.InteractKeyIfItemGrabbed = "";
		if (playerGrabbedItem == null)
		{
			return;
		}
		if (playerGrabbedItem.GetComponent<MetalTray>() != null)
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
		}
		// This check runs after the tray check, so an item that has both components shows the
		// put-in key.
		if (playerGrabbedItem.TryGetComponent<IngredientPiece>(out var _))
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
		}
	}

	public override void Interact(GrabbableItem playerGrabbedItem)
	{
		base.Interact(playerGrabbedItem);
		if (playerGrabbedItem == null)
		{
			return;
		}
		if (playerGrabbedItem.TryGetComponent<MetalTray>(out var _))
		{
			// The held tray and this one together become a new stack of 2 at this tray's pose.
			playerGrabbedItem.Destroy();
			GameObject trayStack = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.metalTrayStackPf, base.transform.position, base.transform.rotation);
			trayStack.GetComponent<MetalTrayStack>().SetAmount(2);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().releaseSound);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (playerGrabbedItem.TryGetComponent<MetalTrayStack>(out var heldStack))
		{
			// The cap is MetalTrayStack.MAX_AMOUNT, 5, so a held stack of 5 rejects this tray with
			// a message.
			if (heldStack.CurrentAmount >= MetalTrayStack.MAX_AMOUNT)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"), true);
				return;
			}
			heldStack.AddAmount(1);
			playerGrabbedItem.DisableRelease(0.06f);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().grabSound);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			// Any held item that is not a tray, a tray stack or an ingredient is ignored.
			if (!playerGrabbedItem.TryGetComponent<IngredientPiece>(out var ingredient))
			{
				return;
			}
			if (!ingredient.IsReady)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(ingredient.NotReadyMsgKey), true);
				return;
			}
			GameObject filledTray = UnityEngine.Object.Instantiate(ingredient.TrayWithItemPf, base.transform.position, base.transform.rotation);
			// At most MetalTrayWithIngredients.MAX_AMOUNT, 20, moves in one go.
			int amount = Mathf.Min(ingredient.TotalRemainingAmount, MetalTrayWithIngredients.MAX_AMOUNT);
			if (ingredient.isStackable)
			{
				// Whole units only, so the tray gets what the stack gives up.
				amount -= amount % (int)ingredient.UnitAmount;
				// For example, 23 remaining with UnitAmount 3 gives a minimum of 20, rounded down
				// to 18, and 18 is reported to the event's listeners.
				ingredient.TriggerIntoMetalTray(amount);
			}
			else
			{
				// A non-stackable ingredient goes in whole: it is released and destroyed, and
				// amount stays the clamped remaining total.
				playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
				playerGrabbedItem.Destroy();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(filledTray.GetComponent<MetalTrayWithIngredients>().PutInSound);
			// The filled tray takes this tray's pose, gets the amount, and cannot be grabbed for
			// 0.06 seconds.
			filledTray.GetComponent<MetalTrayWithIngredients>().SetAmount(amount);
			filledTray.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
