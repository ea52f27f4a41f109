/*
 * Stack of empty paper bags that refuses bags with contents and takes its capacity from tool data.
 */
using UnityEngine;

public class PaperBagStack : StackableItemBase<PaperBag>
{
    /// <summary>
    /// Cached on the first read of MaxAmount.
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
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            // A held bag with contents shows only the count and no prompt, and the base guide is
            // skipped.
            if (paperBag.IsItemInside)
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
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            // A bag with contents is refused with a message, while an empty held bag goes to the
            // base stacking.
            if (paperBag.IsItemInside)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_bag_is_used"), true);
                return;
            }
        }

        base.Interact(playerGrabbedItem);
    }

}
