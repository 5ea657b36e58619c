public class UIMain : UIPage
{
    public UILuckyShotButton LuckyShotButton;

    /// <summary>
    /// The lucky-shot state reached LuckyShotManager: a tap on the lucky-shot button waited for it
    /// to start the game.
    /// </summary>
    public static void OnLuckyShotUpdateResponse()
    {
        if (!UILuckyShotButton.IsClicked)
        {
            return;
        }

        UILuckyShotButton.IsClicked = false;
        UIManager.Instance.Hide<UIMain>();
        UIManager.Instance.Show<UIInputBlockingPopup>();
        LuckyShotManager.Instance.StartGameLuckyShot();
    }
}
