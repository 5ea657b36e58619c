/// <summary>Turns the connection's timeout check off while the game waits on something outside it, such as a Facebook dialog.</summary>
public static class OnTimeOutState
{
    public static bool IsConnectionTimeoutEnabled { get; private set; } = true;

    public static void EnableConnectionTimeout()
    {
        IsConnectionTimeoutEnabled = true;
    }

    public static void DisableConnectionTimeout()
    {
        IsConnectionTimeoutEnabled = false;
    }
}
