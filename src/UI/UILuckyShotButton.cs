using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main page's lucky-shot button: shows the free shot or the time left to it, and asks for the
/// lucky-shot state when tapped (UIMain starts the game when it arrives).
/// </summary>
public class UILuckyShotButton : MonoBehaviour
{
    public static bool IsClicked;

    [SerializeField] private GameObject FreeLabel;
    [SerializeField] private Text TfTime;

    private float nextFreeShotTime;

    public void UpdateTime()
    {
        bool free = LuckyShotManager.Instance.IsFreeShotAvailable;
        nextFreeShotTime = Time.time + LuckyShotManager.Instance.TimeReceivedToNextShot;
        FreeLabel.SetActive(free);
        TfTime.gameObject.SetActive(!free);
    }

    void Update()
    {
        TfTime.text = TimeSpan.FromSeconds(Math.Max(0f, nextFreeShotTime - Time.time)).ToString(@"hh\:mm\:ss");
    }

    public void OnBtLuckyShotRelease()
    {
        IsClicked = true;
        OnLuckyShot.UpdateRequest();
    }
}
