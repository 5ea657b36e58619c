using System;
using UnityEngine;

/// <summary>
/// A screen under UIManager. Showing activates it and calls InvokeShowStart; hiding plays the
/// hide sound, deactivates it and ends with HideEnd.
/// </summary>
public class UIObject : MonoBehaviour
{
    public event Action<UIObject> HideEnd;

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
    }

    public void Show()
    {
        Debug.Log("Show " + GetType().Name);
        gameObject.SetActive(true);
        InvokeShowStart();
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        Debug.Log("Hide " + GetType().Name);
        PlayHideSound();
        gameObject.SetActive(false);

        if (HideEnd != null)
        {
            HideEnd(this);
        }
    }

    protected virtual void InvokeShowStart()
    {
    }

    public virtual void PlayHideSound()
    {
        if (GameAudioManager.Instance)
        {
            GameAudioManager.Instance.PlaySound("ui_hide");
        }
    }

    public virtual void OnBackButton()
    {
        Hide();
    }
}
