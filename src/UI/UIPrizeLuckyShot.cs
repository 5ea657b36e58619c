/*
 * SetCurrency and SetChest both go through SetPrize, which clears the won state, sets the icon and
 * amount text, and colours the ring by the area id. SetAchieved later marks the area won and hides
 * its content.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One prize area of the lucky-shot page: its prize, the colour of its target ring, and whether it
/// has been won.
/// </summary>
public class UIPrizeLuckyShot : MonoBehaviour
{
    [SerializeField] private Image Background;
    [SerializeField] private Color[] Colors;
    [SerializeField] private GameObject Content;
    [SerializeField] private GameObject AchievedMark;
    [SerializeField] private Image Icon;
    [SerializeField] private Sprite[] CoinIcons;
    [SerializeField] private Sprite[] CashIcons;
    [SerializeField] private Sprite[] BoxIcons;
    [SerializeField] private Text TfAmount;

    public bool IsAchieved { get; private set; }

    public void SetColor(int colorId, bool showContent)
    {
        // colorId indexes Colors, so the array needs an entry for every area id used.
        Background.color = Colors[colorId];
        Content.SetActive(showContent);
    }

    public void SetAchieved()
    {
        IsAchieved = true;
        AchievedMark.SetActive(true);
        Content.SetActive(false);
    }

    public void SetCurrency(int amount, bool isSoftCurrency, int iconId, int areaId)
    {
        // Soft currency takes coin icons, else cash: amount 500, soft, iconId 1 shows CoinIcons[1]
        // with "500".
        SetPrize((isSoftCurrency ? CoinIcons : CashIcons)[iconId], amount.ToString(), areaId);
    }

    public void SetChest(BoxCategory category, int areaId)
    {
        // A box shows no amount text.
        SetPrize(BoxIcons[(int)category], string.Empty, areaId);
    }

    private void SetPrize(Sprite icon, string amount, int areaId)
    {
        IsAchieved = false;
        AchievedMark.SetActive(false);
        Icon.sprite = icon;
        TfAmount.text = amount;
        // The area id doubles as the colour index and shows the content.
        SetColor(areaId, true);
    }
}
