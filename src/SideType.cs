/// <summary>
/// Kind of side dish an order menu item stands for; None for items that are not side dishes.
/// </summary>
public enum SideType
{
    None,
    Korokke,
    Ajifry,
    Ebiten
}
