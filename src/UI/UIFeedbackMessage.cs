/*
 * Setup fills the text and the positive icon, and each show starts a timer that hides the message
 * after Duration seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message that hides itself after Duration seconds.
/// </summary>
public class UIFeedbackMessage : UIObject
{
    [SerializeField] private Text TfMessage;
    [SerializeField] private GameObject PositiveIcon;
    [SerializeField] private float Duration = 2f;

    public void Setup(string message, bool isPositive)
    {
        TfMessage.text = message;
        PositiveIcon.SetActive(isPositive);
    }

    protected override void InvokeShowStart()
    {
        base.InvokeShowStart();
        // Drops a pending hide, so a repeated show restarts the full countdown.
        StopAllCoroutines();
        StartCoroutine(HideLater());
    }

    IEnumerator HideLater()
    {
        yield return new WaitForSeconds(Duration);
        Hide();
    }
}
