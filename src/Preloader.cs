/*
 * Boots the game from the first scene. It fixes screen and frame settings, points asset bundle
 * downloads at the configured URL, then runs one coroutine. That coroutine waits for
 * configuration, may log into the social platform, starts Facebook, loads the main scene and waits
 * for session and user data. It then queues customization bundle packages and blocks on mandatory
 * downloads while feeding a loading screen. At the end it unlocks the tutorial and lucky shot
 * managers, sets PreloadEndOperation and removes its own object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Mit_GameSocialPlatform;
using AssetBundles;

public class Preloader : MonoBehaviour
{
    bool isLoadStarted = false;

    /// <summary>
    /// Static flags: PreloadEndOperation becomes true at the end of loading, and
    /// StartingFromPreloader becomes true once configuration data is ready.
    /// </summary>
    public static bool PreloadEndOperation;
    private bool isTutorial;
    public static bool StartingFromPreloader = false;

    private UILoadingScreen loadingScreen;

    private void Awake()
    {
        Screen.fullScreen = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        UIManager.Instance.Show<UIConnectingPage>();

        AssetBundles.AssetBundleManager.overrideDownloadingURL += AssetBundleManager_overrideDownloadingURL;

        // Slashes are trimmed from both parts so that exactly one separates them and one ends the
        // URL.
        AssetBundleManager.SetSourceAssetBundleURL(BuildConfigurationHandling.AssetBundlePathData.GetCurrentValue().TrimEnd(new char[] { '/' }) + "/" + BuildConfigurationHandling.AssetBundlePostfixData.GetCurrentValue().Trim(new char[] { '/' }) + "/");
        
        StartCoroutine(StartLoading());
    }

    private static string AssetBundleManager_overrideDownloadingURL(string manifestName, string bundleName)
    {
        string platformName = AssetBundles.Utility.GetPlatformName();

        // Only manifests whose name begins with the platform name are redirected: the base URL is
        // cut before its last occurrence of the platform name, and the manifest and bundle names
        // are appended. Returning null leaves every other case to the default URL.
        if (manifestName.IndexOf(platformName) == 0)
        {
            string baseDownloadingURL = AssetBundleManager.BaseDownloadingURL;
            baseDownloadingURL = baseDownloadingURL.Substring(0, baseDownloadingURL.LastIndexOf(platformName));
            return baseDownloadingURL + manifestName + "/" + bundleName;
        }

        return null;
    }

    IEnumerator StartLoading()
    {
        while (ConfigurationManager.Instance == null)
        {
            Debug.Log("waiting configuration manager...");
            yield return new WaitForEndOfFrame();
        }

        while(!ConfigurationManager.Instance.DataReady)
        {
            Debug.Log("waiting config data ready...");
            yield return new WaitForEndOfFrame();
        } 
        StartingFromPreloader = true;

        if (GolfSocialPlatformManager.Instance != null && !GolfSocialPlatformManager.Instance.IsLoggedIn)
        {
            GolfSocialPlatformManager.Instance.Initialize();
            GolfSocialPlatformManager.Instance.PreloaderLogin();
        }

        GolfFacebook.Instance.InitFacebook();

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(StageManager.MAIN_SCENE_NAME);
        while (!asyncLoad.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        while (!GameManager.Instance.SessionStateArrived)
        {
            yield return new WaitForEndOfFrame();
        }

        while (!GameManager.Instance.UserInfoArrived)
        {
            yield return new WaitForEndOfFrame();
        }
        
        

        List<string> customizationAssetBundlePackNames = new List<string>();
        // Collects distinct package names, skipping empty ones and the literal "none". The inner
        // loop is a linear duplicate check, so two items sharing a package add it only once.
        foreach (CustomizationItemConfig cfg in ConfigurationManager.Instance.CustomizationConfigs.GetItems().Values)
        {
            if (!string.IsNullOrEmpty(cfg.Package) && !cfg.Package.Equals("none"))
            {
                bool Exists = false;
                for (int i = 0; i < customizationAssetBundlePackNames.Count; i++)
                {
                    if (customizationAssetBundlePackNames[i].Equals(cfg.Package))
                    {
                        Exists = true;
                        break;
                    }
                }

                if (!Exists)
                {
                    customizationAssetBundlePackNames.Add(cfg.Package);
                }
            }
        }

        // Either path informs the customization manager, with the packages to load or with the
        // fact that there are none.
        if (customizationAssetBundlePackNames.Count > 0)
        {
            CustomizationDownloadsManager.Get().LoadRequest(customizationAssetBundlePackNames);
        }
        else
        {
            CustomizationDownloadsManager.Get().SetNoNewRequests();
        }


        if (TutorialManager.Instance != null)
        {
            isTutorial = TutorialManager.Instance.IsInState(typeof(FirstGameplayTutorial));
        }

        //generic request...
        AssetBundleDownloadsManager.ResumeAssetBundles();
        yield return new WaitForEndOfFrame();

        //wait for download managers..
        bool everMandatory = false;
        float currentPerc = 0f;
        // The tutorial uses 20% of the progress bar: 50% mandatory progress shows as 0.1.
        // TUTORIAL_WEIGHT starts at 0.2 or 0, becomes weight during any mandatory wait (1 outside
        // the tutorial), and is reset to 0 if no wait happened.
        float weight = isTutorial ? 0.2f : 1f;

        StageManager.TUTORIAL_WEIGHT = isTutorial ? 0.2f : 0f;

        // Loops while any manager is in mandatory activity without timing out. The loading screen
        // is created on the first positive progress.
        while (!CheckAssetBundleMandatoryState(out currentPerc, CustomizationDownloadsManager.Get()))
        {
            everMandatory = true;
            StageManager.TUTORIAL_WEIGHT = weight;
            float perc = currentPerc * weight;

            if (perc > 0f)
            {
                if (loadingScreen == null)
                {
                    loadingScreen = UIManager.Instance.Show<UILoadingScreen>();
                }
                
                loadingScreen.LoadingUpdate(currentPerc * weight);
            }
            yield return new WaitForEndOfFrame();
        }

        if (everMandatory)
        {
            if(loadingScreen != null)
            {
                loadingScreen.LoadingUpdate(1f * weight);
            }
        }
        else
        {
            StageManager.TUTORIAL_WEIGHT = 0f;
        }

        // In the tutorial the loading screen is left shown here.
        if (!isTutorial)
        {
            UIManager.Instance.Hide<UILoadingScreen>();
        }

        FirstGameplayTutorial.IsLocked = false;
        LuckyShotManager.IsLocked = false;
        PreloadEndOperation = true;
        
        // Reparenting to a throwaway object and destroying that object destroys this preloader
        // along with it.
        GameObject holder = new GameObject();
        this.gameObject.transform.parent = holder.transform;
        Destroy(holder);
    }

    /// <summary>
    /// Averages the mandatory percentages of the managers still in mandatory activity: two at 0.4
    /// and 0.8 give 0.6. Returns true once none are in that state, and perc stays 0 when the total
    /// is 0.
    /// </summary>
    bool CheckAssetBundleMandatoryState(out float perc, params AssetBundleDownloadsManager[] allManagersToWaitFor)
    {
        bool OKToContinue = true;
        perc = 0f;
        float totPerc = 0f;
        int cnt = 0;

        for (int i = 0; i < allManagersToWaitFor.Length; i++)
        {
            if (allManagersToWaitFor[i].GetState() == AssetBundleDownloadsManager.DownloadManagerState.MandatoryActivity && !allManagersToWaitFor[i].HasTimeouted())
            {
                OKToContinue = false;
                ++cnt;
                totPerc += allManagersToWaitFor[i].GetMandatoryPercentage();
            }
        }

        if (!OKToContinue && totPerc > 0f)
        {
            perc = (totPerc / cnt);
        }

        return OKToContinue;
    }
}
