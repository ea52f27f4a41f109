/// <summary>
/// Fixed numbers of the game.
/// </summary>
public static class GameDefines
{
    /// <summary>
    /// Experience at which each shop level starts: level n lasts from SHOP_LV_EXP[n - 1] up to
    /// SHOP_LV_EXP[n]; the last level is 10.
    /// </summary>
    public static readonly int[] SHOP_LV_EXP = { 0, 100, 250, 450, 700, 1000, 1400, 1900, 2500, 3200, 4000 };

    /// <summary>
    /// Experience never goes above the last threshold.
    /// </summary>
    public const int MaxExp = 4000;

    /// <summary>
    /// Cooked rice taken by one small-paddle scoop: one rice ball, as the large paddle takes.
    /// </summary>
    public const int COOKED_RICE_UNIT = 150;
}
