/*
 * An empty nori bag that a held single sheet or a held nori stack fills. In both cases the held
 * item is released and destroyed. This bag then gives way, at the same pose, to an itemStackPf
 * instance. That instance is set to 1 for a sheet or to the stack's count, and cannot be grabbed
 * for 0.06 seconds.
 */
using UnityEngine;

public class NoriBagEmpty : InteractableBase
{
	[SerializeField]
	private GameObject itemStackPf;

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
		if (playerGrabbedItem.TryGetComponent<NoriSheet>(out var _))
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
		}
		// A stack shows the guide only when it holds at least one sheet.
		if (playerGrabbedItem.TryGetComponent<NoriStack>(out var heldStack) && heldStack.CurrentAmount > 0)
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
		if (playerGrabbedItem.TryGetComponent<NoriSheet>(out var _))
		{
			playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
			playerGrabbedItem.Destroy();
			GameObject filledBag = Object.Instantiate(itemStackPf, base.transform.position, base.transform.rotation);
			filledBag.GetComponent<IStackableItem>().SetAmount(1);
			filledBag.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
			Object.Destroy(base.gameObject);
		}
		else if (playerGrabbedItem.TryGetComponent<NoriStack>(out var heldStack))
		{
			// The count is read before the stack is destroyed, because the new bag needs it.
			int sheetCount = heldStack.CurrentAmount;
			playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
			playerGrabbedItem.Destroy();
			GameObject filledBag = Object.Instantiate(itemStackPf, base.transform.position, base.transform.rotation);
			filledBag.GetComponent<IStackableItem>().SetAmount(sheetCount);
			filledBag.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
			Object.Destroy(base.gameObject);
		}
	}
}
