/// <summary>
/// States of a customer, in the order a visit goes through them.
/// </summary>
public enum CustomerState
{
    MovingToShop,
    SearchingForRegister,
    MovingToRegister,
    WaitingAtRegister,
    Leaving
}
