/*
 * Switches which header parts are visible and whether its currency buttons respond.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeader : UIObject
{
    public enum Layout
    {
        HideAll,
        ShowPageNameAndIcon
    }

    [SerializeField] private GameObject PageNameAndIcon;
    [SerializeField] private Button[] CurrencyButtons;

    public void SetupLayout(Layout layout)
    {
        // HideAll hides the page name and icon and leaves the currency buttons as they were.
        PageNameAndIcon.SetActive(layout == Layout.ShowPageNameAndIcon);
    }

    public void EnableCurrencyButtons(bool enable)
    {
        foreach (Button button in CurrencyButtons)
        {
            button.interactable = enable;
        }
    }
}
