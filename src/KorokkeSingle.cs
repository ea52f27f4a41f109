/*
 * A single loose korokke piece that reacts to what the player holds: it can join a held frozen
 * stack, go into an empty ingredient pack of the same tool data, or be placed on a held fried-food
 * tray. OnPointed picks the guide key for the held item and Interact runs the same three cases in
 * the same order, so the two must be changed together. Both use the sibling components cached in
 * Awake.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Serialization;

public class KorokkeSingle : InteractableBase
{
	private ItemStatus itemStatus;

	private ToolItemBase toolItemBase;

	private GrabbableItem grabbableItem;

	private void Awake()
	{
		itemStatus = GetComponent<ItemStatus>();
		toolItemBase = GetComponent<ToolItemBase>();
		grabbableItem = GetComponent<GrabbableItem>();
	}

	public override void OnPointed(GrabbableItem playerGrabbedItem)
	{
		base.OnPointed(playerGrabbedItem);
		// The key is cleared first so a key from an earlier point does not linger when nothing is
		// held or nothing matches.
		itemStatus.InteractKeyIfItemGrabbed = string.Empty;
		if (playerGrabbedItem == null)
		{
			return;
		}
		if (playerGrabbedItem.TryGetComponent<KorokkeFrozenStack>(out var _))
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
		}
		else if (playerGrabbedItem.TryGetComponent<IngredientPackEmpty>(out var ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
		{
			// The pack counts only when its ingredient tool data equals this piece's, so packs for
			// other ingredients show no guide.
			itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
		}
		else if (playerGrabbedItem.TryGetComponent<FriedFoodTray>(out var _))
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_tray";
		}
	}

	public override void Interact(GrabbableItem playerGrabbedItem)
	{
		base.Interact(playerGrabbedItem);
		if (playerGrabbedItem == null)
		{
			return;
		}
		if (playerGrabbedItem.TryGetComponent<KorokkeFrozenStack>(out var stack))
		{
			// A full stack rejects the piece with a message and leaves both objects as they are.
			if (stack.IsFull)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
				return;
			}
			// The piece joins the stack as one unit, release of the held stack is disabled for
			// 0.06 seconds, and this object is destroyed.
			stack.AddAmount(1);
			playerGrabbedItem.DisableRelease(0.06f);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().grabSound);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (playerGrabbedItem.TryGetComponent<IngredientPackEmpty>(out var ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
		{
			// The empty pack is released and destroyed, and a stack from the pack's prefab takes
			// this piece's pose with an amount of 1 and is force-grabbed, so this piece becomes
			// its first unit.
			playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
			playerGrabbedItem.Destroy();
			GameObject frozenStack = UnityEngine.Object.Instantiate(ingredientPackEmpty.ItemStackPf, base.transform.position, base.transform.rotation);
			frozenStack.GetComponent<IStackableItem>().SetAmount(1);
			frozenStack.GetComponent<GrabbableItem>().ForceGrabbing(false);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (playerGrabbedItem.TryGetComponent<FriedFoodTray>(out var tray))
		{
			if (tray.IsFullItem)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_is_full"), true);
			}
			else
			{
				// A tray with room takes this piece's own GrabbableItem, and this object is not
				// destroyed here, unlike the two cases above.
				tray.PlaceItem(grabbableItem);
			}
		}
	}
}
