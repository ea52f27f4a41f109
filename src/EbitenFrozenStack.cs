/*
 * A stack of EbitenSingle items whose capacity is the maxAmount of the ToolData on the same
 * object, looked up on first read and cached.
 */
using UnityEngine;

public class EbitenFrozenStack : StackableItemBase<EbitenSingle>
{
    private ToolItemBase toolItemBase;
    public override int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
                toolItemBase = GetComponent<ToolItemBase>();
            return toolItemBase.ToolData.maxAmount;
        }
    }
}
