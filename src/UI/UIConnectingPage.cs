/// <summary>
/// Adds nothing to UIPage; its own type lets UIManager find it exactly.
/// </summary>
public class UIConnectingPage : UIPage
{
}
