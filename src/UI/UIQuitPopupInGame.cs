/// <summary>
/// A popup with nothing of its own; the back key hides it, as UIObject does.
/// </summary>
public class UIQuitPopupInGame : UIPopup
{
}
