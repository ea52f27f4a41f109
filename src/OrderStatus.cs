/// <summary>
/// State of an order sheet.
/// </summary>
public enum OrderStatus
{
    Waiting
}
