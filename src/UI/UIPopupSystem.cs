/// <summary>
/// The popups under UIManager.
/// </summary>
public class UIPopupSystem
{
    private readonly UIManager manager;

    public UIPopupSystem(UIManager manager)
    {
        this.manager = manager;
    }

    public int ActivePopupsCount
    {
        // Counts only popups active in the hierarchy, since inactive children are skipped.
        get { return manager.GetComponentsInChildren<UIPopup>().Length; }
    }
}
