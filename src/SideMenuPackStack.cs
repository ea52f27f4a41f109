/// <summary>
/// A stack of empty side-dish packs that reads its capacity from the tool data and refuses used
/// packs. OnPointed and Interact intercept a held SideMenuPack that already holds a dish. For such
/// a pack they show the count with no prompt, or a refusal message, and otherwise defer to the base
/// stacking behaviour.
/// </summary>
public class SideMenuPackStack : StackableItemBase<SideMenuPack>
{
    private ToolItemBase toolItemBase;
    public override int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
            {
                // Fetched on first read and cached in toolItemBase.
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }

    /// <summary>
    ///     持ってるアイテム用の指差し処理.
    /// </summary>
    /// <param name="playerGrabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null)
        {
            // 使用中のパックは重ねられない.
            SideMenuPack sideMenuPack;
            if (playerGrabbedItem.TryGetComponent(out sideMenuPack))
            {
                if (sideMenuPack.IsInItem)
                {
                    // Keeps the count shown but clears both prompts so no stacking action is
                    // offered; base.OnPointed is skipped.
                    itemStatus.Param1 = amount.ToString();
                    itemStatus.InteractKey = string.Empty;
                    itemStatus.InteractKeyIfItemGrabbed = string.Empty;
                    return;
                }
            }
        }

        base.OnPointed(playerGrabbedItem);
    }
    // ----------------------------------------------------------

    /// <summary>
    ///     持ってるアイテム用のインタラクト処理.
    /// </summary>
    /// <param name="playerGrabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null)
        {
            // 使用中のパックは重ねられない.
            SideMenuPack sideMenuPack;
            if (playerGrabbedItem.TryGetComponent(out sideMenuPack))
            {
                if (sideMenuPack.IsInItem)
                {
                    // Matches SideMenuPack's own check, so a used pack cannot be stacked whether
                    // the pack or the stack is the one in hand.
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_sidepack_is_used"));
                    return;
                }
            }
        }

        base.Interact(playerGrabbedItem);
    }
}
