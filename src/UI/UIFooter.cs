/// <summary>
/// A screen with nothing of its own; UIObject gives its show and hide.
/// </summary>
public class UIFooter : UIObject
{
}
