using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIManager's object in the preloader scene: the fader, the live UI components and every screen,
/// inactive, with blank views where the code reads them.
/// </summary>
public static class Screens
{
    static readonly Type[] ALL =
    {
        typeof(UIConnectingPage), typeof(UILoginPage), typeof(UISharedBackground), typeof(UIHeader), typeof(UIFooter),
        typeof(UIMain), typeof(UIMatchmaking), typeof(UIIngame), typeof(UILoadingScreen), typeof(UILuckyShotInGamePage),
        typeof(UIOpenBoxPage), typeof(UINetworkPopup), typeof(UIInputBlockingPopup), typeof(UIQuitPopupInGame),
        typeof(UIGenericPrizePopup), typeof(UILuckyShotPrizePopup), typeof(UIBoxPrizePopup), typeof(UIUserProfilePopup),
        typeof(UIFeedbackMessage), typeof(UIFlyerLuckyShot), typeof(UIFlyerScoreClassic), typeof(UIFlyerScoreRush),
        typeof(UIFlyerHoleInOne)
    };

    // The prizes of a lucky shot: the hole, then the target's three areas.
    const int LUCKY_SHOT_PRIZES = 4;
    static readonly int BOX_ICONS = Enum.GetValues(typeof(BoxCategory)).Length;
    // A match has up to six players: a ball's rank starts at the last, 6.
    const int MATCH_PLAYERS = 6;
    // The lucky shot's prize popup shows coin or cash icon 2.
    const int PRIZE_POPUP_ICONS = 3;

    public static GameObject Build()
    {
        GameObject root = SceneBuilder.Root("UIManager", typeof(UIManager), typeof(UIFlyersRequestsManager), typeof(UIParticlesManager));
        Serialized.Set(root.GetComponent<UIParticlesManager>(), "particles", new[]
        {
            new UIParticlesManager.Particles { Type = ParticleType.LuckyShot, System = SceneBuilder.Child(root.transform, "LuckyShotParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>() }
        });
        UIFader fader = SceneBuilder.Blank(SceneBuilder.Child(root.transform, "Fader").AddComponent<UIFader>());
        fader.GetComponentInChildren<Image>(true).color = new Color(0f, 0f, 0f, 0f);

        foreach (Type type in ALL)
        {
            GameObject screen = SceneBuilder.Child(root.transform, type.Name);
            SceneBuilder.Blank(screen.AddComponent(type));
            screen.SetActive(false);
        }

        UILoginPage login = root.GetComponentInChildren<UILoginPage>(true);
        login.LoginFacebookButton.onClick.AddListener(login.OnBtFacebookLoginRelease);
        login.PlayAsGuestButton.onClick.AddListener(login.OnBtGuestLoginRelease);
        login.PracticeOfflineButton.onClick.AddListener(login.OnBtOfflineRelease);

        UILuckyShotButton luckyShotButton = root.GetComponentInChildren<UIMain>(true).LuckyShotButton;
        luckyShotButton.gameObject.AddComponent<Button>().onClick.AddListener(luckyShotButton.OnBtLuckyShotRelease);

        UIHeader header = root.GetComponentInChildren<UIHeader>(true);
        Serialized.Set(header, "CurrencyButtons", Children<Button>(header.transform, "CurrencyButton", 2));
        UIMatchmaking matchmaking = root.GetComponentInChildren<UIMatchmaking>(true);
        Serialized.Set(matchmaking, "TfPlayerNames", Children<Text>(matchmaking.transform, "TfPlayerName", MATCH_PLAYERS));
        Serialized.Set(root.GetComponentInChildren<UIBoxPrizePopup>(true), "BoxIcons", SceneBuilder.Sprites(BOX_ICONS));
        foreach (UIGenericPrizePopup popup in root.GetComponentsInChildren<UIGenericPrizePopup>(true))
        {
            Serialized.Set(popup, "CoinIcons", SceneBuilder.Sprites(PRIZE_POPUP_ICONS));
            Serialized.Set(popup, "CashIcons", SceneBuilder.Sprites(PRIZE_POPUP_ICONS));
        }

        BuildLuckyShotPage(root.GetComponentInChildren<UILuckyShotInGamePage>(true));
        BuildUserProfilePopup(root.GetComponentInChildren<UIUserProfilePopup>(true));
        return root;
    }

    static void BuildLuckyShotPage(UILuckyShotInGamePage page)
    {
        foreach (string pageName in new[] { "Free", "Premium" })
        {
            UIPrizeLuckyShot[] prizes = Children<UIPrizeLuckyShot>(page.transform.Find(pageName + "Page"), pageName + "Prize", LUCKY_SHOT_PRIZES);
            foreach (UIPrizeLuckyShot prize in prizes)
            {
                SceneBuilder.Blank(prize);
                Serialized.Set(prize, "Colors", new[] { Color.white, Color.white, Color.white, Color.white });
                Serialized.Set(prize, "CoinIcons", SceneBuilder.Sprites(1));
                Serialized.Set(prize, "CashIcons", SceneBuilder.Sprites(1));
                Serialized.Set(prize, "BoxIcons", SceneBuilder.Sprites(BOX_ICONS));
            }
            Serialized.Set(page, pageName + "Prizes", prizes);
            page.transform.Find("bt" + pageName).GetComponent<Button>().onClick.AddListener(page.Signal_OnBtGoldenShotRelease);
        }
        SceneBuilder.Child(page.transform.Find("Badge"), "TfCount", typeof(Text));
        page.transform.Find("btBack").gameObject.AddComponent<Button>().onClick.AddListener(page.Signal_OnBtQuitRelease);
    }

    static void BuildUserProfilePopup(UIUserProfilePopup popup)
    {
        popup.zoomButton.onClick.AddListener(popup.Signal_OnZoomReleased);
        popup.closeButtonCanvasGroup.gameObject.AddComponent<Button>().onClick.AddListener(popup.Signal_OnZoomObjectClosed);
        popup.ZoomedImageContent.gameObject.AddComponent<CanvasGroup>();
        Serialized.Set(popup, "ClubsLocks", new List<GameObject>(Array.ConvertAll(Children<RectTransform>(popup.transform, "ClubLock", 3), t => t.gameObject)));

        Type clubType = typeof(UIUserProfilePopup).GetNestedType("ClubsInformation", BindingFlags.NonPublic);
        IList clubs = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(clubType));
        foreach (RectTransform club in Children<RectTransform>(popup.transform, "Club", 3))
        {
            object info = Activator.CreateInstance(clubType);
            Serialized.Set(info, "name", SceneBuilder.Child(club, "name").AddComponent<Text>());
            Serialized.Set(info, "icon", SceneBuilder.Child(club, "icon").AddComponent<Image>());
            Serialized.Set(info, "level", SceneBuilder.Child(club, "level").AddComponent<Text>());
            clubs.Add(info);
        }
        Serialized.Set(popup, "clubs", clubs);
    }

    // Children named name0, name1, ... each with a T.
    static T[] Children<T>(Transform parent, string name, int count) where T : Component
    {
        T[] children = new T[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = SceneBuilder.Child(parent, name + i).AddComponent<T>();
        }
        return children;
    }
}
