/*
 * Yaki onigiri that goes into an OnigiriPack the player holds. Pointing at it with a pack shows a
 * "put in" prompt. Interact checks that the pack is empty, open and that the cook rate is good,
 * then hands this item to the pack's own Interact.
 */
using UnityEngine;

public class YakiOnigiriBase : InteractableBase
{
    public OrderMenuItem orderMenuItem;
    private ItemStatus itemStatus;
    private CookableItem cookableItem;
    private GrabbableItem grabbableItem;


    void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        cookableItem = GetComponent<CookableItem>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // Cleared first so the prompt does not stay when no pack is held.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (grabbedItem == null)
            return;

        if (grabbedItem.TryGetComponent<OnigiriPack>(out var pack))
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

        if (grabbedItem.TryGetComponent<OnigiriPack>(out var pack))
        {
            // Refused silently, unlike the checks that follow.
            if (pack.IsInOnigiri) //一時オニギリが入ってたらできない
                return;


            if (pack.isClose)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.pack_is_close"));
                return;
            }


            if (cookableItem.IsGoodCookRate == false)
            {
                // The message key comes from the CookableItem.
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(cookableItem.BadCookMsgKey));
                return;
            }


            // The held pack's release is blocked for 0.06 s, and the pack's Interact receives this
            // onigiri's GrabbableItem, not the held pack.
            pack.GetComponent<GrabbableItem>().DisableRelease(0.06f);
            pack.Interact(grabbableItem);
            return;
        }
    }
}
