using UnityEngine;

/// <summary>
/// Empty bag; a held sheet or stack is turned into a filled bag in its place.
/// </summary>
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
		// Empty stacks show no hint, but Interact below still accepts them.
		if (playerGrabbedItem.TryGetComponent<NoriStack>(out var component) && component.CurrentAmount > 0)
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
			GameObject obj = Object.Instantiate(itemStackPf, base.transform.position, base.transform.rotation);
			obj.GetComponent<IStackableItem>().SetAmount(1);
			obj.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
			Object.Destroy(base.gameObject);
		}
		else if (playerGrabbedItem.TryGetComponent<NoriStack>(out var component))
		{
			// Read before the stack is destroyed.
			int num = component.CurrentAmount;
			playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
			playerGrabbedItem.Destroy();
			GameObject obj2 = Object.Instantiate(itemStackPf, base.transform.position, base.transform.rotation);
			// No cap against the bag's maxAmount is applied here.
			obj2.GetComponent<IStackableItem>().SetAmount(num);
			obj2.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
			Object.Destroy(base.gameObject);
		}
	}
}
