/// <summary>
/// Fills like its base; Fill returns this, and Get matches the exact type, so the cast holds.
/// </summary>
public class UILuckyShotPrizePopup : UIGenericPrizePopup
{
    public static new UILuckyShotPrizePopup Setup(string title, string description, int amount, bool isCash, int iconId, bool showCollectButton)
    {
        return (UILuckyShotPrizePopup)UIManager.Instance.Get<UILuckyShotPrizePopup>().Fill(title, description, amount, isCash, iconId, showCollectButton);
    }
}
