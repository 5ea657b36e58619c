/*
 * The static Setup fetches the popup of this exact type from UIManager and fills its title,
 * description, amount, icon and collect button, then returns it so the caller can show it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a prize of coins or cash. Setup fills the popup before it is shown.
/// </summary>
public class UIGenericPrizePopup : UIPopup
{
    [SerializeField] private Text TfTitle;
    [SerializeField] private Text TfDescription;
    [SerializeField] private Text TfAmount;
    [SerializeField] private Image Icon;
    [SerializeField] private Sprite[] CoinIcons;
    [SerializeField] private Sprite[] CashIcons;
    [SerializeField] private GameObject CollectButton;

    public static UIGenericPrizePopup Setup(string title, string description, int amount, bool isCash, int iconId, bool showCollectButton)
    {
        // Get matches the exact type, so a subclass cannot be returned here and needs its own
        // Setup.
        return UIManager.Instance.Get<UIGenericPrizePopup>().Fill(title, description, amount, isCash, iconId, showCollectButton);
    }

    /// <summary>
    /// Protected and returning this, so a subclass's Setup can reuse it and cast the result.
    /// </summary>
    protected UIGenericPrizePopup Fill(string title, string description, int amount, bool isCash, int iconId, bool showCollectButton)
    {
        TfTitle.text = title;
        TfDescription.text = description;
        TfAmount.text = amount.ToString();
        // iconId indexes the chosen array: isCash false and iconId 2 take CoinIcons[2].
        Icon.sprite = (isCash ? CashIcons : CoinIcons)[iconId];
        CollectButton.SetActive(showCollectButton);
        return this;
    }
}
