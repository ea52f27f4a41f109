/// <summary>
/// What completes a tutorial task.
/// </summary>
public enum TutorialTaskCondition
{
    GrabItem,
    InteractItem,
    PurchaseSupply
}
