/*
 * Shows the club text found under "card_" plus the lower-cased terrain name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIngame : UIPage
{
    [SerializeField] private Text TfClub;

    public void SetupClubInfo(TerrainType terrain)
    {
        TfClub.text = LocalizationManager.Instance.GetLocaleString("card_" + terrain.ToString().ToLower());
    }
}
