/*
 * Paper bag that holds up to three items out of sight and lists the menu items they carry for
 * order submission. Interact first tries to merge with a held bag or bag stack, then puts an
 * accepted item in; SubInteract with an empty hand takes the last item back out. Accepted items
 * are drink bottles, filled closed rice-ball packs and complete closed side-menu packs. After each
 * change UpdateVisuals rewrites the three name parameters and keeps a bag with contents out of
 * saves, and a submitted bag is locked so nothing can be taken out.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PaperBag : InteractableBase
{
    [Header("Status")]
    public List<GrabbableItem> inBagItems = new();

    /// <summary>
    /// Set while the bag sits at a submit position; TakeOutLastItem does nothing while it is true.
    /// </summary>
    public bool isLocked;

    /// <summary>
    /// The capacity shared by IsItemFull and the full check in Interact.
    /// </summary>
    const int MAX_ITEM_COUNT = 3;

    [Header("Settings")]
    [SerializeField] AudioClip intoBagSound;


    [SerializeField] Transform inBagItemPosTf;

    SavableObject savableObject;
    ItemStatus itemStatus;
    GrabbableItem grabbableItem;

    public ObscuredBool IsItemInside => inBagItems.Count > 0;
    public ObscuredBool IsItemFull => inBagItems.Count >= MAX_ITEM_COUNT;

    public List<OrderMenuItem> GetOrderMenuItemsInBag()
    {
        // Items with no holder or a null menu item are dropped. For example, a bag holding a
        // filled pack and an item without a holder yields a list with one entry.
        return inBagItems
            .Select(item => item.GetComponent<OrderMenuItemHolder>()?.menuItem)
            .Where(MenuItem => MenuItem != null)
            .ToList();
    }
    private void Start()
    {
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();
    }
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // Both prompts are cleared first and rebuilt from what the hand holds now.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        itemStatus.SubInteractKey = string.Empty;

        if (grabbedItem == null)
        {
            // With an empty hand only the take-out prompt can show, and only if the bag holds
            // something.
            if (IsItemInside)
            {
                itemStatus.SubInteractKey = "guide.take_out";
            }

            return;
        }

        // Hovering passes isInteracted as false, so no message appears.
        if (CanBePutInBag(grabbedItem))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }

        // A held empty bag or a bag stack replaces the put-in prompt with place on top, while a
        // held bag with contents gets no prompt.
        if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            if (paperBag.IsItemInside) { return; }

            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
        }
        else if (grabbedItem.TryGetComponent(out PaperBagStack stack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
        }
    }
    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);

        // Taking an item out needs an empty hand, since the item goes straight into it.
        if (grabbedItem != null) { return; }

        TakeOutLastItem();
    }
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null) { return; }

        //同じバッグを重ねる
        if (TryStackBag(grabbedItem))
        {
            return;
        }

        // Stacking has already been tried and has ended the call if it handled the item. A full
        // bag refuses anything else with a message.
        if (inBagItems.Count >= MAX_ITEM_COUNT)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
            return;
        }

        // Passing true lets CanBePutInBag show why an open filled pack is refused.
        if (CanBePutInBag(grabbedItem, true))
        {
            PutItemInBag(grabbedItem);
        }
    }
    public void PutItemInBag(GrabbableItem grabbedItem)
    {
        // This bag's own grabbing is paused for 0.06.
        grabbableItem.DisableGrabbing(0.06f);

        // A held item is released at the slot first; an item that is not held is reparented as it
        // is.
        if (grabbedItem.isGrabbed)
        {
            grabbedItem.ForceRelease(inBagItemPosTf.position, inBagItemPosTf.rotation);
        }

        inBagItems.Add(grabbedItem);

        // Items sit parented at the slot with no local offset and are hidden, so they travel with
        // the bag.
        grabbedItem.transform.SetParent(inBagItemPosTf);
        grabbedItem.transform.localPosition = Vector3.zero;
        grabbedItem.transform.localRotation = Quaternion.identity;

        //もっていない時は見えなくする
        grabbedItem.gameObject.SetActive(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(intoBagSound);

        UpdateVisuals();

        // Refreshes this bag's prompts as if the hand were empty.
        OnPointed(null);

        // Only a rice-ball pack raises the event.
        if (grabbedItem.TryGetComponent(out OnigiriPack onigiriPack))
        {
            GameEventCenter.TriggerInteracted("onigiri_into_bag");
        }
    }
    private void TakeOutLastItem()
    {
        if (IsItemInside == false) { return; }

        if (isLocked == true) { return; }

        // Items come out last in, first out: with a pack put in and then a bottle, the bottle
        // comes out first.
        var item = inBagItems.Last();
        inBagItems.Remove(item);

        // The item is put into the hand and shown again, then the prompts are rebuilt with that
        // item held.
        item.ForceGrabbing(false);
        item.gameObject.SetActive(true);

        UpdateVisuals();

        OnPointed(item);
    }
    private bool CanBePutInBag(GrabbableItem grabbedItem, bool isInteracted = false)
    {
        // A drink bottle is always accepted.
        if (grabbedItem.TryGetComponent(out DrinkBottle bottle))
        {
            return true;
        }

        // A filled pack must also be closed. An empty pack falls through this check.
        if (grabbedItem.TryGetComponent(out OnigiriPack onigiriPack) && onigiriPack.IsInOnigiri)
        {
            if (onigiriPack.isClose)
            {
                return true;
            }
            else
            {
                if (isInteracted)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.onigiri_pack_is_open"), true);
                }

                return false;
            }
        }
        if (grabbedItem.TryGetComponent(out SideMenuPack sidePack))
        {
            // A side-menu pack must be both complete and closed.
            if (sidePack.IsComplete && sidePack.isClose)
            {
                return true;
            }
        }

        return false;
    }
    private bool TryStackBag(GrabbableItem grabbedItem)
    {
        // Returns true whenever the held bag or stack was handled, refusals included, so Interact
        // stops. A bag with contents refuses any stacking.
        if (IsItemInside)
        {
            if (grabbedItem.GetComponent<PaperBag>() != null ||
                grabbedItem.GetComponent<PaperBagStack>() != null)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_bag_is_used"), true);
                return true;
            }
        }

        // Two empty bags merge: the held one is released and destroyed, and a PaperBagStack of
        // amount 2 replaces this bag at its position and rotation.
        if (grabbedItem.TryGetComponent(out PaperBag bag))
        {
            if (bag.IsItemInside)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_bag_is_used"), true);
                return true;
            }

            grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
            grabbedItem.Destroy();

            var bagStack = Instantiate(
                SingletonMonoBehaviour<ResourceManager>.Instance.paperBagStackPf,
                transform.position, transform.rotation).GetComponent<PaperBagStack>();

            bagStack.SetAmount(2);

            Destroy(gameObject);

            return true;
        }

        if (grabbedItem.TryGetComponent(out PaperBagStack stack))
        {
            // A full stack refuses the bag. Otherwise the stack grows by one and this bag is
            // destroyed.
            if (stack.CurrentAmount >= stack.MaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"), true);
                return true;
            }

            stack.AddAmount(1);

            grabbedItem.DisableRelease(0.06f);
            Destroy(gameObject);

            return true;
        }

        // False means the held item is neither a bag nor a stack, and Interact goes on to put it
        // in.
        return false;
    }
    private void UpdateVisuals()
    {
        // All three name slots are cleared first so a removed item's name does not remain; slots
        // follow the order items were put in.
        itemStatus.Param1 = "";
        itemStatus.Param2 = "";
        itemStatus.Param3 = "";

        for (int i = 0; i < inBagItems.Count; i++)
        {
            // An item without a holder or a menu item, as a drink bottle may be, shows no name.
            var name = inBagItems[i].GetComponent<OrderMenuItemHolder>()?.menuItem?.LocalizedName ?? "";

            if (i == 0)
            {
                itemStatus.Param1 = name;
            }
            else if (i == 1)
            {
                itemStatus.Param2 = name;
            }
            else if (i == 2)
            {
                itemStatus.Param3 = name;
            }
        }

        // A bag with contents is not saved, and an emptied bag becomes savable again.
        savableObject.IsDontSave = IsItemInside;
    }
}
