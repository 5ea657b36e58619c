using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the screens, which are its children, by type. It lives from the preloader on.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    public static bool InputsEnabled = true;

    public UIFader Fader { get; private set; }

    private UIPopupSystem popupSystem;

    // Pages and popups in the order they were shown: the back key goes to the last one still showing.
    private readonly List<UIObject> shown = new List<UIObject>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Fader = GetComponentInChildren<UIFader>(true);
        popupSystem = new UIPopupSystem(this);
    }

    void Update()
    {
        if (InputsEnabled && Input.GetKeyDown(KeyCode.Escape))
        {
            UIObject top = shown.FindLast(screen => screen && screen.gameObject.activeSelf);
            if (top != null)
            {
                top.OnBackButton();
            }
        }
    }

    public T Get<T>() where T : UIObject
    {
        foreach (T screen in GetComponentsInChildren<T>(true))
        {
            if (screen.GetType() == typeof(T))
            {
                return screen;
            }
        }
        return null;
    }

    public T Show<T>() where T : UIObject
    {
        T screen = Get<T>();
        if (screen is UIPage || screen is UIPopup)
        {
            shown.Remove(screen);
            shown.Add(screen);
        }
        screen.Show();
        return screen;
    }

    public void Hide<T>() where T : UIObject
    {
        Get<T>().Hide();
    }

    public void HideAll<T>() where T : UIObject
    {
        foreach (T screen in GetComponentsInChildren<T>())
        {
            screen.Hide();
        }
    }

    public UIPopupSystem GetSystem<T>() where T : UIPopup
    {
        return popupSystem;
    }
}
