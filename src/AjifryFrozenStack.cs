/*
 * Frozen ajifry stack whose capacity comes from the ToolData of the sibling ToolItemBase, which is
 * looked up the first time MaxAmount is read.
 */
using UnityEngine;

public class AjifryFrozenStack : StackableItemBase<AjifrySingle>
{
    private ToolItemBase toolItemBase;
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
}
