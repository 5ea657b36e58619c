/// <summary>
/// Adds nothing to UIObject; UIManager.Show tracks popups for the back key.
/// </summary>
public class UIPopup : UIObject
{
}
