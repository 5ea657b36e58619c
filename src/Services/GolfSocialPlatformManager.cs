using Services;
using UnityEngine;

/// <summary>
/// The game's side of the platform's social login.
/// </summary>
public class GolfSocialPlatformManager
{
    private static GolfSocialPlatformManager instance;

    public static GolfSocialPlatformManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GolfSocialPlatformManager();
            }
            return instance;
        }
    }

    public bool IsLoggedIn
    {
        get { return PlatformSocial.IsAuthenticated; }
    }

    public void Initialize()
    {
        PlatformSocial.Activate();
    }

    public void PreloaderLogin()
    {
        PlatformSocial.Authenticate(success => Debug.Log("Social platform login: " + (success ? "logged in" : "failed")));
    }
}
