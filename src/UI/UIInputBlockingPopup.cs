public class UIInputBlockingPopup : UIPopup
{
    // While it blocks the inputs, the back key does not close it.
    public override void OnBackButton()
    {
    }
}
