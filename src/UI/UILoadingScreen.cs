/*
 * Shows progress as a rounded percent: 0.456 gives "46%".
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingScreen : UIPage
{
    [SerializeField] private Text TfProgress;

    public void LoadingUpdate(float progress)
    {
        TfProgress.text = Mathf.RoundToInt(progress * 100f) + "%";
    }
}
