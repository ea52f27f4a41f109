/// <summary>
/// Kind of rice ball an order menu item stands for.
/// </summary>
public enum OnigiriType
{
    Plain,
    Ume,
    Syake,
    Mentaiko,
    Konbu,
    Tenmusu,
    Gomashio,
    YakiOnigiri
}
