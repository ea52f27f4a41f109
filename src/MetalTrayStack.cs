/// <summary>
/// Stack of empty metal trays, capped at 5.
/// </summary>
public class MetalTrayStack : StackableItemBase<MetalTray>
{
	public const int MAX_AMOUNT = 5;

	public override int MaxAmount => MAX_AMOUNT;
}
