// Stand-in for the global SteamManager helper: the sign-in service is always up.
public static class SteamManager
{
    public static bool Initialized => true;
}
