/*
 * Stack of SyakeKirimi pieces whose cap is ToolData.maxAmount, with the ToolItemBase fetched on
 * first use since base Awake already reads MaxAmount.
 */
using UnityEngine;

/// <summary>
/// 鮭の切り身スタック管理クラス
/// </summary>
public class SyakeFrozenStack : StackableItemBase<SyakeKirimi>
{
    private ToolItemBase toolItemBase;

    public override int MaxAmount
    {
        get
        {
            // Looks the component up on the first read.
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }
}
