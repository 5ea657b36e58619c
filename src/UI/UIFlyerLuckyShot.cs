/*
 * Shows the win label or the lose label on a lucky-shot flyer.
 */
using UnityEngine;

public class UIFlyerLuckyShot : UIObject
{
    public enum ShotResultType
    {
        Win,
        Lose
    }

    [SerializeField] private GameObject WinLabel;
    [SerializeField] private GameObject LoseLabel;

    public void Setup(ShotResultType result)
    {
        // Just one label is active, as the enum has only these two values.
        WinLabel.SetActive(result == ShotResultType.Win);
        LoseLabel.SetActive(result == ShotResultType.Lose);
    }
}
