/*
 * Stack of empty rice-ball packs that refuses filled packs and reads its capacity from tool data.
 */
using UnityEngine;

public class PackageStack : StackableItemBase<OnigiriPack>
{
    /// <summary>
    /// Looked up on the first read of MaxAmount and cached.
    /// </summary>
    ToolItemBase toolItemBase;

    public override int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }

            return toolItemBase.ToolData.maxAmount;
        }
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out OnigiriPack onigiriPack))
        {
            // A held filled pack cannot join the stack, so hovering shows only the count with no
            // prompts, and the base guide is skipped.
            if (onigiriPack.IsInOnigiri)
            {
                itemStatus.Param1 = amount.ToString();
                itemStatus.InteractKey = string.Empty;
                itemStatus.InteractKeyIfItemGrabbed = string.Empty;
                return;
            }
        }

        base.OnPointed(playerGrabbedItem);
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out OnigiriPack onigiriPack))
        {
            // A filled pack is refused with a message, while an empty one falls through to the
            // base stacking.
            if (onigiriPack.IsInOnigiri)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_pack_is_used"), true);
                return;
            }
        }

        base.Interact(playerGrabbedItem);
    }

}
