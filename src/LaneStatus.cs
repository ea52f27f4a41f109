/// <summary>
/// State of a register lane, in the order an order goes through them.
/// </summary>
public enum LaneStatus
{
    Available,
    Reserved,
    PendingConfirmation,
    OrderInProgress
}
