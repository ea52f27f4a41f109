/*
 * Turns an empty bag into a filled RiceBag: when a held ToolMasu holds rice, or a held ToolKama
 * has raw rice and no water, Interact spawns riceBagPf at this transform, gives it that whole
 * amount, opens it, empties the held tool and destroys this object. OnPointed shows the put-in
 * hint under the same conditions.
 */
using UnityEngine;

/// <summary>
/// The empty rice bag.
///
/// When rice is put in from a measuring cup or a pot, it is replaced by
/// an open rice bag spawned from 'riceBagPf' holding that amount.
/// </summary>
public class RiceBagEmpty : InteractableBase
{
    [SerializeField] GameObject riceBagPf;
    private ItemStatus itemStatus;
    void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        if (grabbedItem == null) return;
        // The ToolMasu check runs first, so an item carrying both components is treated as a
        // ToolMasu.
        if (grabbedItem.TryGetComponent(out ToolMasu masu) && masu.riceAmount > 0)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
        if (grabbedItem.TryGetComponent(out ToolKama kama) && !kama.IsFillWater && kama.rawRiceAmount > 0)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        if (grabbedItem == null)
        {
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolMasu masu) && masu.riceAmount > 0)
        {
            var bag = Instantiate(riceBagPf, transform.position, transform.rotation);
            // SetAmount must read masu.riceAmount before ResetState below, or the new bag would
            // receive the reset value.
            bag.GetComponent<IStackableItem>().SetAmount(masu.riceAmount);
            bag.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
            bag.GetComponent<RiceBag>().OpenBag();
            masu.ResetState();

            Destroy(gameObject);
            return;
        }
        if (grabbedItem.TryGetComponent(out ToolKama kama)
            && !kama.IsFillWater && kama.rawRiceAmount > 0)
        {
            var bag = Instantiate(riceBagPf, transform.position, transform.rotation);
            bag.GetComponent<IStackableItem>().SetAmount(kama.rawRiceAmount);
            bag.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
            bag.GetComponent<RiceBag>().OpenBag();
            kama.ResetState();

            Destroy(gameObject);
        }
    }
}
