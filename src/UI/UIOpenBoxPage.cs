/// <summary>
/// A page whose only member lists GoldenShot as a prize situation.
/// </summary>
public class UIOpenBoxPage : UIPage
{
    public enum FromPrizeSituation
    {
        GoldenShot
    }
}
