/*
 * Picks the popup's icon from BoxIcons by the category's enum value, so the array's entries follow
 * the enum's order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoxPrizePopup : UIPopup
{
    [SerializeField] private Image Icon;
    [SerializeField] private Sprite[] BoxIcons;

    public void SetupPopup(BoxCategory category)
    {
        Icon.sprite = BoxIcons[(int)category];
    }
}
