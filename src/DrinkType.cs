/// <summary>
/// Kind of drink an order menu item stands for; None for items that are not drinks.
/// </summary>
public enum DrinkType
{
    None,
    GreenTea,
    Water
}
