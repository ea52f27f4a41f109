/// <summary>
/// Category of an order menu item.
/// </summary>
public enum OrderMenuItemType
{
    Onigiri,
    Side,
    Drink
}
