/*
 * A drink bottle that goes into a held paper bag. OnPointed shows the put-in prompt only when the
 * player holds a PaperBag, and Interact then moves this bottle into that bag unless the bag
 * reports it is full, in which case a localized message is shown instead.
 */
using UnityEngine;

public class DrinkBottle : InteractableBase
{
    private ItemStatus itemStatus;
    private GrabbableItem grabbableItem;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        
        // Cleared first so a prompt set for an earlier held item does not linger.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        
        if (grabbedItem == null)
            return;

        if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
    }
    
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        
        if (grabbedItem == null)
            return;
            
        if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            if (paperBag.IsItemFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"),
                    true
                );
                return;
            }
            
            // The bag receives this bottle's own GrabbableItem, not the held bag; the held bag is
            // then kept from being released for 0.06.
            paperBag.PutItemInBag(grabbableItem);
            grabbedItem.DisableRelease(0.06f);
            return;
        }
    }
}
