/// <summary>
/// A popup carrying a static banned flag shared by all instances.
/// </summary>
public class UINetworkPopup : UIPopup
{
    public static bool banned;
}
