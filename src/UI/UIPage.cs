/// <summary>
/// Adds nothing to UIObject; UIManager.Show tracks pages for the back key.
/// </summary>
public class UIPage : UIObject
{
}
