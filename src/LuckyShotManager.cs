/*
 * Runs the lucky-shot minigame from server state to prize popup and back to the next shot.
 * OnDataReceived stores the server's lucky_shot data, and StartGameLuckyShot saves the current
 * gear and starts Prepare. Prepare waits for IsLocked to clear, downloads bundles if needed, and
 * loads the hole; OnAllHolesLoaded then leads to OnHoleLoaded. Player shot, stop and in-hole
 * events score each shot against the target, report it, and go either to a Restart coroutine or
 * through OnReceivePrize to prize popups whose HideEnd handlers restart play. Private flags
 * (canShoot, skipStop, isFirstTimePlaying, recentlyWin, isSwitchingToPremium, hasBeenDisconnected)
 * carry state between these callbacks, and EndGameLuckyShot restores the saved gear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using GolfNotification;


public class LuckyShotManager : MonoBehaviour, AssetBundleDownloadsManager.IListener
{
    /// <summary>
    /// Instantiated as a child of the hole transform in OnHoleLoaded, where LocalPosition and
    /// LocalScale are applied to the new instance.
    /// </summary>
    public LuckyShotTarget TargetPrefab;
    public Vector3 LocalPosition = new Vector3(0f, 0.536f, 0f);
    public Vector3 LocalScale = Vector3.one * 0.2f;

    /// <summary>
    /// Cached yield instructions that the coroutines below reuse for their fixed 0.2 s, 1 s and 2 s
    /// waits.
    /// </summary>
    WaitForSeconds waitForSeconds = new WaitForSeconds(0.2f);
    WaitForSeconds waitOneSecond = new WaitForSeconds(1f);
    WaitForSeconds waitSecondsForParticlesAnim = new WaitForSeconds(2f);

    GolfPlayer player;
    Hole hole;
    LuckyShotCamera cam;
    LuckyShotTarget target;
    LuckyShotTargetArea areaToRemove;
    UIFlyerLuckyShot flyer;

    /// <summary>
    /// Snapshot of equipped items taken by SaveEquipment at game start, replayed and then cleared
    /// by UnEquipItems at game end.
    /// </summary>
    Dictionary<int, CustomizationDataFormats> previousEquipments = new Dictionary<int, CustomizationDataFormats>();

    // Booleans states.
    bool canShoot;
    /// <summary>
    /// Set when the hole loads so OnPlayer_Stopped ignores every stop until RestartGoldenShot
    /// clears it.
    /// </summary>
    bool isFirstTimePlaying;
    /// <summary>
    /// Set by the restart coroutines while the ball is reset, so a stop event fired then is not
    /// scored; OnPlayer_Shot clears it.
    /// </summary>
    bool skipStop;
    /// <summary>
    /// True after a win or a hole-in; Restart reads it to animate removal of the won ring.
    /// </summary>
    bool recentlyWin;

    PlayerHoleMagnet magnet;

    /// <summary>
    /// Prepare polls this every frame and starts no loading while it is true.
    /// </summary>
    public static bool IsLocked = true;

    /// <summary>
    /// Last state from OnDataReceived. Prepare reads holeId and OnHoleLoaded reads already_won and
    /// spawnPointId, so it must be set before IsLocked is released.
    /// </summary>
    golf.lucky_shot luckyShotData;
    /// <summary>
    /// Kept by GetPrizeDelayed so OnBoxPopup_HideEnd can later open the box matching the prize.
    /// </summary>
    golf.minigame_response minigameResultData;

    UILuckyShotInGamePage uiLuckyShotInGamePage;

    /// <summary>
    /// Loop condition for Prepare's loading wait: set when bundles are missing and cleared by
    /// OnPackageDownloadEnded on success or error.
    /// </summary>
    private bool isloadingBundle = false;
    /// <summary>
    /// Scene name of the environment; OnPackageDownloadEnded only reacts to packages whose names
    /// start with it.
    /// </summary>
    private string bundleName;

    private HoleConfig CurrentHoleConfig;
    /// <summary>
    /// Set when a free shot turns into premium; the next restart coroutine consumes it once to play
    /// the premium effects.
    /// </summary>
    bool isSwitchingToPremium;
    /// <summary>
    /// Set by OnDisconnectReceived and cleared by OnSessionStateReceived; while set it blocks the
    /// intro coroutine and prize popups.
    /// </summary>
    bool hasBeenDisconnected;

    public LuckyShotManager()
    {

    }

    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static LuckyShotManager Instance
    {
        get; private set;
    }

    /// <summary>
    /// True only when the prize config for the received prizeId has the tag daily_free, compared
    /// case-insensitively; it picks free or premium gear and decides whether wins use up prizes.
    /// </summary>
    public bool IsFreeShotAvailable
    {
        get; private set;
    }

    /// <summary>
    /// False when the first already_won entry is 1, or after a premium hole-in consumes it.
    /// </summary>
    public bool HolePrizeAvailable
    {
        get; private set;
    }


    /// <summary>
    /// A/B-tested config flag, read on each access, with a default of false.
    /// </summary>
    public bool LuckyShotButtonHasBadge
    {
        get { return ConfigurationManager.Instance.GeneralConfigs.GetBoolAbTestedValue("luckyShotButtonHasBadge", false); }
    }

    /// <summary>
    /// Set to 4 on hole load, then lowered for each already-won flag and each premium win.
    /// </summary>
    public int AvailablePrizes
    {
        get;
        private set;
    }

    /// <summary>
    /// Seconds until the next free shot, as last received from the server.
    /// </summary>
    public float TimeReceivedToNextShot
    {
        get;
        set;
    }

    /// <summary>
    /// The session-state path only clears the disconnect flag and refreshes the free-shot timer. It
    /// does not store luckyShotData or touch the in-game page.
    /// </summary>
    public void OnSessionStateReceived(golf.lucky_shot data)
    {
        hasBeenDisconnected = false;
        SetTimeToNextFree(data.secs_until_next_free_lucky_shot, data.prizeId);
    }

    /// <summary>
    /// Coroutines on this manager and on the target are stopped first, so no prepare, restart or
    /// popup sequence resumes on state that is being torn down. The free shot is then forced off
    /// and the normal teardown runs.
    /// </summary>
    public void OnDisconnectReceived()
    {
        Debug.Log("<color=red>DISCONNECT LUCKY SHOT</color>");
        hasBeenDisconnected = true;
        this.StopAllCoroutines();

        if (target != null)
        {
            target.StopAllCoroutines();
        }

        IsFreeShotAvailable = false;
        EndGameLuckyShot();

        // Also stops any delayed transparency reset started for the pendulum hole in OnHoleLoaded.
        Manager<CameraManager>.Instance.MainCamera.GetComponent<CameraCoverCheck>().StopAllCoroutines();

        UILuckyShotButton.IsClicked = false;
    }

    public bool EquipFromCardItem
    {
        get;
        set;
    }

    /// <summary>
    /// UI references are taken here and fetched again by InitUIRefs, because the page may not exist
    /// yet when Awake runs.
    /// </summary>
    void Awake()
    {
        Instance = this;

        uiLuckyShotInGamePage = UIManager.Instance.Get<UILuckyShotInGamePage>();
        flyer = UIManager.Instance.Get<UIFlyerLuckyShot>();
    }

    /// <summary>
    /// While the state is PlayingLuckyShot, canShoot is copied into the input enable flag every
    /// frame, so clearing canShoot blocks aiming. Outside that state, input is left alone.
    /// </summary>
    void Update()
    {
        if (GameManager.Instance == null)
        {
            return;
        }

        if (GameManager.Instance.CurrentGameState != GameState.GameStateTypes.PlayingLuckyShot)
        {
            return;
        }
    
        if(Manager<InputsManager>.Instance)
        {
            if (canShoot)
            {
                Manager<InputsManager>.Instance.SetInputEnabled(true);
            }
            else
            {
                Manager<InputsManager>.Instance.SetInputEnabled(false);
            }
        }
    }

    /// <summary>
    /// Respond by number response_lucky_shot_enum (OnSessionState)
    /// </summary>
    /// <param name="data"></param>
    public void OnDataReceived(golf.lucky_shot data)
    {
        // Warning from server. We shouldn't play yet.
        if (data == null)
        {
            Debug.LogError("OnLuckyShot :: OnDataReceived - lucky_shot data is NULL");
            return;
        }

        // Save data.
        luckyShotData = data;

        // The data stays saved even if the page is still missing after one retry, so later Prepare
        // and OnHoleLoaded can use it.
        if (uiLuckyShotInGamePage == null)
        {
            InitUIRefs();

            Debug.LogWarning("OnLuckyShot :: OnDataReceived - lucky shot page is not initialized");

            if (uiLuckyShotInGamePage == null)
            {
                Debug.LogError("OnLuckyShot :: OnDataReceived - lucky shot page is not initialized");
                return;
            }
        }

        #region SETUP UI - Gray background, used prizes and time to next free shot. Aligged to server expectations:

        // Setup UI. (Gray background, available or 'used' prizes, time to next free shot)
        if (uiLuckyShotInGamePage != null)
        {
            uiLuckyShotInGamePage.SetupPrizes(data.prizeId, data.already_won);
        }
        // Captured before SetTimeToNextFree recomputes the flag. Example: a free shot was
        // available and the server now sends a premium prizeId, so both checks are true.
        // isSwitchingToPremium is set, and the SetPrizeAchieved(-1) reset is skipped.
        bool wasFreeShotAvailable = IsFreeShotAvailable == true; // Was available before update.

        SetTimeToNextFree(data.secs_until_next_free_lucky_shot, data.prizeId);
        bool isFreeShotNoLongerAvailable = IsFreeShotAvailable == false; // Is no longer available after update.

        if (wasFreeShotAvailable && isFreeShotNoLongerAvailable)
        {
            // This is an animation to switch to premium after the shooting. 
            isSwitchingToPremium = true;
            return;
        }
        else
        {
            // -1 is the same "no area" value that OnSendPrize uses for a miss.
            uiLuckyShotInGamePage.SetPrizeAchieved(-1);
        }
        #endregion
    }

    /// <summary>
    /// Stores the time, derives IsFreeShotAvailable from the prize config tag, then refreshes the
    /// main-menu button timer. The config returned for prizeId must have a non-null PrizeTag.
    /// </summary>
    public void SetTimeToNextFree(float time, int prizeId)
    {
        TimeReceivedToNextShot = time;

        LuckyShotConfigHandler.LuckyShotPrizeConfig prizeConfig = ConfigurationManager.Instance.LuckyShotConfigs.GetGoldenShotPrizesConfig(prizeId);

        IsFreeShotAvailable = (prizeConfig.PrizeTag.ToLower() == "daily_free");



        SetRemainingTime();
    }

    public void OnPurchaseFail()
    {
        if (uiLuckyShotInGamePage != null)
        {
            uiLuckyShotInGamePage.OnPurchaseFail();
        }
    }

    /// <summary>
    /// Order matters. The load event is subscribed before Prepare can trigger a load, and the gear
    /// is saved before EquipItems overwrites it.
    /// </summary>
    public void StartGameLuckyShot()
    {
        GolfNotification.NotificationsManager.Instance.RemoveNotificationsOfType(NotificationType.FriendOnline);

        GameManager.Instance.SelectedGameplayType = GameManager.GameplayTypes.luckyshot;
        

        // Paired with the removal in EndGameLuckyShot; each start needs a matching end, or
        // OnHoleLoaded runs once per subscription.
        StageManager.Instance.AllHolesLoaded += OnAllHolesLoaded;

        player = GameManager.Instance.ThePlayer;

        InitUIRefs();

        SaveEquipment();

        StartCoroutine(Prepare());
    }

    void InitUIRefs()
    {
        uiLuckyShotInGamePage = UIManager.Instance.Get<UILuckyShotInGamePage>();
        flyer = UIManager.Instance.Get<UIFlyerLuckyShot>();
    }

    /// <summary>
    /// Shared by normal exit and disconnect. The event removals do nothing when the handlers were
    /// never added.
    /// </summary>
    public void EndGameLuckyShot()
    {
        Instance.EquipFromCardItem = false;


        // Restores the gear saved at start; the EquipFromCardItem flag is cleared just above.
        UnEquipItems();

        if (cam != null)
        {
            cam.StopAllCoroutines();
        }

        StageManager.Instance.AllHolesLoaded -= OnAllHolesLoaded;

        if (player)
        {
            player.Shot -= OnPlayer_Shot;
            player.Stopped -= OnPlayer_Stopped;
            player.BeginHoleReached -= OnPlayer_InHole;
        }

        // Undoes the magnet disable done in Prepare.
        if (magnet)
        {
            magnet.enabled = true;
        }

        Manager<CameraManager>.Instance.OverrideInLuckyShotMode = false;

        UILuckyShotPrizePopup uiCurrencyPopup = UIManager.Instance.Get<UILuckyShotPrizePopup>();
        UIBoxPrizePopup uiBoxPopup = UIManager.Instance.Get<UIBoxPrizePopup>();
        UIOpenBoxPage uiOpenBoxPage = UIManager.Instance.Get<UIOpenBoxPage>();

        // The popup handlers are removed here too, in case the game ends while a prize popup or
        // box page is still open.
        uiCurrencyPopup.HideEnd -= OnCurrencyPopup_HideEnd;
        uiBoxPopup.HideEnd -= OnBoxPopup_HideEnd;
        uiOpenBoxPage.HideEnd -= OnBoxPage_HideEnd;

        UIManager.Instance.Get<UIHeader>().EnableCurrencyButtons(true);
        InputProvider.Instance.enabled = true;
    }

    /// <summary>
    /// Copies each slot's list into a new List, so later equips cannot change the snapshot.
    /// </summary>
    public void SaveEquipment()
    {
        previousEquipments.Clear();

        foreach (var pair in Manager<CustomizationDataHolder>.Instance.GetAllDataBySlot())
        {
            CustomizationDataFormats data = new CustomizationDataFormats(pair.Value.SlotId, new List<int>(pair.Value.List));
            previousEquipments.Add(pair.Key, data);
        }
    }

    /// <summary>
    /// Picks the free or premium ids from general config based on IsFreeShotAvailable at call time.
    /// After a switch to premium, the next restart therefore equips the premium set. Club steps run
    /// only when a ClubsManager exists.
    /// </summary>
    void EquipItems()
    {
        int skinId, clubId, trailId;

        int[] goldenShotClubStats;

        GeneralConfigHandler generalConfigs = ConfigurationManager.Instance.GeneralConfigs;

 

        if (IsFreeShotAvailable)
        {
            skinId = generalConfigs.GetIntValue("luckyShotFreeSkin");
            clubId = generalConfigs.GetIntValue("luckyShotFreeClub");
            trailId = generalConfigs.GetIntValue("luckyShotFreeTrail");
            goldenShotClubStats = generalConfigs.GetIntArray("luckyShotFreeCubStats", ',');
        }
        else
        {
            skinId = generalConfigs.GetIntValue("luckyShotPremiumSkin");
            clubId = generalConfigs.GetIntValue("luckyShotPremiumClub");
            trailId = generalConfigs.GetIntValue("luckyShotPremiumTrail");
            goldenShotClubStats = generalConfigs.GetIntArray("luckyShotPremiumCubStats", ',');
        }

        Manager<PlayerCustomizationDataManager>.Get().Equip((int)CustomizationConstants.CustomizationItemSlotType.BALL, skinId);
        Manager<PlayerCustomizationDataManager>.Get().Equip((int)CustomizationConstants.CustomizationItemSlotType.BALL, trailId);

        if (Manager<ClubsManager>.Instance)
        {
            Manager<ClubsManager>.Instance.EquipClub(clubId);
            Manager<ClubsManager>.Instance.UtilizeClub(TerrainType.Grass);
            Manager<ClubsManager>.Instance.SetStatsForGoldenShot(goldenShotClubStats);
        }
    }

    /// <summary>
    /// Every saved id of every slot is equipped again: club slots through ClubsManager and the rest
    /// through the customization manager. The snapshot is cleared afterwards, so a second call does
    /// nothing.
    /// </summary>
    void UnEquipItems()
    {
        if (previousEquipments.Count > 0)
        {
            foreach (var pair in previousEquipments)
            {
                for (int i = 0; i < pair.Value.List.Count; i++)
                {
                    if(pair.Value.SlotId == (int)CustomizationConstants.CustomizationItemSlotType.CLUBS)
                    {
                        if(Manager<ClubsManager>.Instance)
                        {
                            Manager<ClubsManager>.Instance.EquipClub(pair.Value.List[i]);
                        }
                    }
                    else
                    {
                        Manager<PlayerCustomizationDataManager>.Get().Equip(pair.Value.SlotId, pair.Value.List[i]);
                    }
                }
            }
            previousEquipments.Clear();
        }
    }

    /// <summary>
    /// Hides the page, stops the camera and clears the first-time flag, so stops are scored from
    /// now on. canShoot then lets Update turn input back on.
    /// </summary>
    public void RestartGoldenShot()
    {
        UIManager.Instance.Hide<UILuckyShotInGamePage>();
        cam.StopAllCoroutines();

        if (isFirstTimePlaying)
        {
            isFirstTimePlaying = false;
        }

        canShoot = true;
    }

    /// <summary>
    /// Waits for IsLocked to clear, resolves the hole and environment from luckyShotData, and
    /// downloads bundles if needed while showing progress. It then fades out, resets the player and
    /// asks StageManager to load. The load result arrives later through OnAllHolesLoaded.
    /// </summary>
    IEnumerator Prepare()
    {
        while (IsLocked)
        {
            yield return null;
        }

        // Input stays off from here until OnHoleLoadedCoroutine turns it back on after the intro.
        InputProvider.Instance.enabled = false;

        int holeId = luckyShotData.holeId;
        var holeConfig = ConfigurationManager.Instance.HolesConfigs.GetHoleConfig(holeId);

        CurrentHoleConfig = holeConfig;


        EnvironmentConfig holeEnvironment = holeConfig != null ? ConfigurationManager.Instance.HolesConfigs.GetEnvConfig(holeConfig.EnvironmentId) : null;

        UILoadingScreen loadingScreen = UIManager.Instance.Get<UILoadingScreen>();


        
            // Bundles are requested only for environments whose download rule is not NONE;
            // otherwise loading goes straight to the scene.
            if (holeConfig != null && holeEnvironment.DownloadRule != EnvironmentConfig.DownloadType.NONE)
            {

                EnvAndHolesDownloadsManager.Get().StartDownloadAssetBundles(holeConfig.EnvironmentId);
                MonkeyDatabasesDownloadManager.Get().StartDownloadAssetBundles(holeConfig.EnvironmentId);

                
                // Both managers must report the environment's bundles as present; if either does
                // not, this listener subscribes and the loop below waits.
                bool bundlesAreDownloaded = EnvAndHolesDownloadsManager.Get().AreAssetBundlesDownloaded(holeConfig.EnvironmentId)
                    && MonkeyDatabasesDownloadManager.Get().AreAssetBundlesDownloaded(holeConfig.EnvironmentId);

                bundleName = holeEnvironment.SceneName;

                if (!bundlesAreDownloaded)
                {
                    // Only the env-and-holes manager is subscribed, but OnPackageDownloadEnded
                    // checks both managers before ending the wait.
                    EnvAndHolesDownloadsManager.Get().Subscribe(this);

                    loadingScreen = UIManager.Instance.Show<UILoadingScreen>();
                    isloadingBundle = true;
                }
            }
        

        // LOADING EVERYTHING
        while (isloadingBundle)
        {
            // Polled once per frame. isloadingBundle can only be true after the branch above ran,
            // so holeConfig is non-null here.
            float progress = EnvAndHolesDownloadsManager.Get().GetAssetBundlesLoadProgressWithMonkeys(holeConfig.EnvironmentId);

            loadingScreen.LoadingUpdate(progress);

            yield return new WaitForEndOfFrame();
        }


        // Cleaning elements.
        GameManager.Instance.ClearPlayers();

        // The player is reinitialized as index 0 after ClearPlayers, keeping its display name.
        player.InitializeThePlayer(0, GameManager.Instance.ThePlayer.PlayerDisplayName);

        // Disabled for the whole minigame and re-enabled in EndGameLuckyShot.
        magnet = player.GetComponentInChildren<PlayerHoleMagnet>(true);
        magnet.enabled = false;

        // Fades to black for 0.2 s and waits the same time, so the loading screen is hidden behind
        // the fade.
        UIManager.Instance.Fader.FadeIn(0.2f, Color.black);

        yield return new WaitForSeconds(0.2f);
        UIManager.Instance.Hide<UILoadingScreen>();

        yield return waitForSeconds;

        // Without a hole config, the fixed forest scene with hole 1001 is loaded instead.
        if (holeConfig != null)
        {
            string sceneName = ConfigurationManager.Instance.HolesConfigs.GetEnvConfig(holeConfig.EnvironmentId).SceneName;

            StageManager.Instance.Load(sceneName, new int[] { holeId });
        }
        else
        {
            StageManager.Instance.Load("forest", new int[] { 1001 });
        }
    }

    /// <summary>
    /// Starts the golden-shot game state and hooks the player events once the hole is in the scene.
    /// It spawns the target under the hole, counts remaining prizes and places the player. Then it
    /// starts the camera cutscene, equips the minigame gear and, unless disconnected, plays the
    /// intro.
    /// </summary>
    void OnHoleLoaded()
    {        
        UIManager.Instance.Hide<UILoadingScreen>();

        GameManager.Instance.StartGameGoldenShot();

        if (player != null)
        {
            player.Shot += OnPlayer_Shot;
            player.Stopped += OnPlayer_Stopped;
            player.BeginHoleReached += OnPlayer_InHole;
            player.ResetShotsCount();

            hole = player.CurrentHole;

            if (hole != null)
            {
                // Parented to the hole transform, so LocalPosition is measured from the hole.
                target = Instantiate(TargetPrefab, hole.GetHoleTrans());
                target.transform.localPosition = LocalPosition;
                target.transform.localScale = LocalScale;

                // Quick fix for the hole with a pendulum, we forcing the trees to be a nice wall.
                if (hole.Id == 1002)
                {
                    PendulumObject pendulumObj = hole.GetComponentInChildren<PendulumObject>();
                    if (pendulumObj != null)
                    {
                        var coverObject = pendulumObj.transform.parent.GetComponentInChildren<CameraCoverObject>();

                        Manager<CameraManager>.Instance.MainCamera.GetComponent<CameraCoverCheck>().ForceTransparent(coverObject, true);
                        Manager<CameraManager>.Instance.MainCamera.GetComponent<CameraCoverCheck>().ForceTransparentDelayed(coverObject, false, 1.5f);
                    }
                }
            }
        }

        // Scoring stays blocked until RestartGoldenShot, so the intro cannot count as a shot.
        isFirstTimePlaying = true;

        List<int> wonPrizes = luckyShotData.already_won;
        AvailablePrizes = 4;
        HolePrizeAvailable = true;

        // Each 1 in already_won is a prize already taken, and index 0 is the hole prize. Example:
        // [1,0,1,0] gives HolePrizeAvailable false and AvailablePrizes 4-2=2.
        for (int i = 0; i < wonPrizes.Count; i++)
        {
            if (wonPrizes[i] == 1)
            {
                if(i == 0)
                {
                    HolePrizeAvailable = false;
                }

                AvailablePrizes--;
            }
        }

        // See SetSpawnPoint for how the server id maps to a start position.
        SetSpawnPoint(luckyShotData.spawnPointId);

        GameManager.Instance.MovePlayersToStartPositionInCurrentHole();

        cam = Manager<CameraManager>.Instance.GetComponentInChildren<LuckyShotCamera>();
        cam.enabled = true;
        cam.StartCutscene();

        EquipItems();

        // When disconnected, target and camera are still set up, but the intro, page and input
        // re-enable are skipped.
        if(!hasBeenDisconnected)
            StartCoroutine(OnHoleLoadedCoroutine(wonPrizes));
    }

    /// <summary>
    /// Intro sequence: one frame, fade-out, 0.2 s, target animation, 1 s, camera restart animation,
    /// 1 s, end of cutscene. It then shows the page and turns input back on.
    /// </summary>
    IEnumerator OnHoleLoadedCoroutine(List<int> wonPrizes)
    {
        yield return null;
        UIManager.Instance.Fader.FadeOut(0.2f);

        yield return waitForSeconds;

        if (target)
        {
            target.Animate(1.0f, wonPrizes);
        }

        yield return waitOneSecond;

        cam.AnimateOnRestart(3.0f);
        yield return waitOneSecond;
        cam.EndCutscene();

        UIManager.Instance.Show<UILuckyShotInGamePage>();
        UIManager.Instance.Hide<UIInputBlockingPopup>();
        InputProvider.Instance.enabled = true;
    }

    /// <summary>
    /// Resets for the next shot. After the optional delay, a recent win waits 0.2 s and animates
    /// the won ring away. The camera is moved to the ball, the ball is hidden, premium effects play
    /// once if pending, and vanish effects play unless the ball is in the hole. Then the gear is
    /// equipped again and the ball returns to the spawn point.
    /// </summary>
    IEnumerator Restart(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (recentlyWin)
        {
            yield return waitForSeconds;
            AnimateRingOnGetPrize();
        }

        Manager<CameraManager>.Instance.OverrideInLuckyShotMode = true;

        cam.Init(player.BallRigidbody.transform.position, false);

        yield return null;

        // Set before the ball is moved, so the Stopped event caused by the reset is ignored until
        // the next shot clears it.
        skipStop = true;

        yield return new WaitForSeconds(0.7f);

        player.SetGraphicElementsEnabled(false);
        player.ShadowManager.Disable();

        yield return null;

        if (isSwitchingToPremium)
        {
            isSwitchingToPremium = false;
            if (target)
            {
                target.PlayPremiumEffects();
            }
        }

        // A ball in the hole skips the vanish sound, the effect and the 1 s wait.
        if (!player.IsInHole)
        {
            GameAudioManager.Instance.PlaySound("lucky_ball_vanishes");

            if (target)
            {
                target.StopAllBallEffects();

                target.PlayBallEffectOnRespawn(player.BallRigidbody.transform.position);
            }

            yield return waitOneSecond;
        }

        // Equips the gear again because the free/premium choice may have changed since the last
        // shot.
        EquipItems();

        player.MoveToSpawnPoint();
        player.SetGraphicElementsEnabled(true);
        player.ShadowManager.transform.position = player.BallRigidbody.transform.position;
        player.ShadowManager.Enable();
        player.ResetShotsCount();

        UIManager.Instance.Hide<UIHeader>();

        cam.AnimateOnRestart(5.0f);
        yield return waitOneSecond;

        cam.EndCutscene();

        UIManager.Instance.Show<UILuckyShotInGamePage>();
    }

    /// <summary>
    /// Same reset as Restart, used when the ball hits a respawn trigger. It has no delay, no ring
    /// removal, no 0.7 s wait and no in-hole check, so the vanish effect always plays.
    /// </summary>
    IEnumerator RestartFromRespawnTrigger()
    {
        
        Manager<CameraManager>.Instance.OverrideInLuckyShotMode = true;

        cam.Init(player.BallRigidbody.transform.position, false);

        yield return null;

        skipStop = true;

        player.SetGraphicElementsEnabled(false);
        player.ShadowManager.Disable();

        yield return null;

        if (isSwitchingToPremium)
        {
            isSwitchingToPremium = false;
            target.PlayPremiumEffects();
        }

        GameAudioManager.Instance.PlaySound("lucky_ball_vanishes");

        if (target)
        {
            target.PlayBallEffectOnRespawn(player.BallRigidbody.transform.position);
        }

        yield return waitOneSecond;

        EquipItems();

        player.MoveToSpawnPoint();
        player.SetGraphicElementsEnabled(true);
        player.ShadowManager.transform.position = player.BallRigidbody.transform.position;
        player.ShadowManager.Enable();
        player.ResetShotsCount();

        cam.AnimateOnRestart(5.0f);
        yield return waitOneSecond;

        cam.EndCutscene();

        UIManager.Instance.Show<UILuckyShotInGamePage>();
    }

    /// <summary>
    /// Shows the in-game page after 0.2 s.
    /// </summary>
    IEnumerator ShowUIPage()
    {
        yield return waitForSeconds;
        UIManager.Instance.Show<UILuckyShotInGamePage>();
    }

    /// <summary>
    /// Stores the response for the box path, waits 2 s for the particles, then shows a popup chosen
    /// by prize type. Each popup's HideEnd continues the flow: a currency popup restarts, and a box
    /// popup opens the box page. Other prize types show no popup and add no handler.
    /// </summary>
    IEnumerator GetPrizeDelayed(golf.minigame_response data)
    {
        minigameResultData = data;

        yield return waitSecondsForParticlesAnim;

        // Based on the given server response, either show you one of two possible popups, rewarding coins or a golden box.
        golf.user_info_update.type_enum prize = data.prize.type;
        int amount = data.prize.delta_amount;

        UILuckyShotPrizePopup uiCurrencyPopup = null;
        UIBoxPrizePopup uiBoxPopup = null;

        switch (prize)
        {
            case golf.user_info_update.type_enum.Coins:

                // Prepares and shows the coin popup as a prize.
                
                UIHeader uiHeader = UIManager.Instance.Show<UIHeader>();
                uiHeader.SetupLayout(UIHeader.Layout.HideAll);
                uiHeader.EnableCurrencyButtons(false);

                // The Coins and Cash cases differ only in the fourth argument: false here, true
                // for Cash.
                UILuckyShotPrizePopup.Setup(LocalizationManager.Instance.GetLocaleString("prize_acquired_panel_title"), string.Empty, amount, false, 2, true);
                uiCurrencyPopup = UIManager.Instance.Show<UILuckyShotPrizePopup>();
                uiCurrencyPopup.HideEnd += OnCurrencyPopup_HideEnd;

                break;
            case golf.user_info_update.type_enum.Cash:
                // Prepares and shows the cash popup as a prize.
                uiHeader = UIManager.Instance.Show<UIHeader>();
                uiHeader.SetupLayout(UIHeader.Layout.HideAll);
                uiHeader.EnableCurrencyButtons(false);

                UILuckyShotPrizePopup.Setup(LocalizationManager.Instance.GetLocaleString("prize_acquired_panel_title"), string.Empty, amount, true, 2, true);
                uiCurrencyPopup = UIManager.Instance.Show<UILuckyShotPrizePopup>();
                uiCurrencyPopup.HideEnd += OnCurrencyPopup_HideEnd;
                break;
            case golf.user_info_update.type_enum.ProgBag:

                // Prepares and shows the timed box popup as a prize.
                TimedBoxConfig timedBoxConfig = ConfigurationManager.Instance.BoxesConfigs.GetTimedBoxConfig((int)data.timed_bag_id);
                uiBoxPopup = UIManager.Instance.Show<UIBoxPrizePopup>();
                uiBoxPopup.SetupPopup(timedBoxConfig.Category);
                uiBoxPopup.HideEnd += OnBoxPopup_HideEnd;
                break;
            case golf.user_info_update.type_enum.ProgGoldenBag:

                // Prepares and shows the normal box popup as a prize.
                BoxConfig boxConfig = ConfigurationManager.Instance.BoxesConfigs.GetBoxConfig((int)data.timed_bag_id);
                uiBoxPopup = UIManager.Instance.Show<UIBoxPrizePopup>();
                uiBoxPopup.SetupPopup(boxConfig.Category);
                uiBoxPopup.HideEnd += OnBoxPopup_HideEnd;
                break;
        }
    }

    /// <summary>
    /// Ignores failed loads, loads during login, and loads for any gameplay type other than lucky
    /// shot.
    /// </summary>
    void OnAllHolesLoaded(bool success)
    {
        if (!success)
        {
            return;
        }

        if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.Login)
        {
            return;
        }

        if (GameManager.Instance.SelectedGameplayType != GameManager.GameplayTypes.luckyshot)
        {
            return;
        }

        OnHoleLoaded();
    }

    //Player Shot!
    void OnPlayer_Shot()
    {
        // Clearing skipStop lets the next stop be scored. Clearing canShoot makes Update disable
        // input until a restart sets it again.
        skipStop = false;
        canShoot = false;

        // The stuck check runs only while a shot is in flight; OnPlayer_Stopped turns it off.
        player.CheckBallStuck.enabled = true;

        // Analytics
        OnLuckyShot.SendShotTaken();
        SendLuckyShotAchievementEvent();
    }

    /// <summary>
    /// A stop is scored only after the first RestartGoldenShot, after a real shot, and outside a
    /// reset. A hit area takes the win path, and its restart comes later through the prize popup. A
    /// miss reports -1 and restarts at once.
    /// </summary>
    void OnPlayer_Stopped()
    {
        Debug.Log("OnPlayer_Stopped => skipStop: " + skipStop + ", canShoot: " + canShoot + ", isFirstTimePlaying: " + isFirstTimePlaying);
        player.CheckBallStuck.enabled = false;

        if (skipStop || canShoot || isFirstTimePlaying)
        {
            return;
        }

        LuckyShotTargetArea area = null;

        if (target)
        {
            area = target.GetTargetArea();
        }

        if (area != null)
        {
            GameAudioManager.Instance.PlaySound("lucky_ball_in_area_ok");

            recentlyWin = true;

            flyer.Setup(UIFlyerLuckyShot.ShotResultType.Win);
            Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerLuckyShot>();

            PlayArea(area);
            PlayCamera();

            // The index into the target's areas; it is used for both the page highlight and the
            // server result.
            int areaIndex = target.IndexOf(area);

            OnSendPrize(areaIndex);
        }
        else
        {
            GameAudioManager.Instance.PlaySound("lucky_ball_out");

            recentlyWin = false;

            flyer.Setup(UIFlyerLuckyShot.ShotResultType.Lose);
            Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerLuckyShot>();

            OnSendPrize(-1);

            StartCoroutine(Restart(0.0f));
        }
    }

    /// <summary>
    /// For a free shot, or for a premium shot with the hole prize still open, the hole particle
    /// plays and index 0 is sent; the premium case also uses up that prize. Otherwise the innermost
    /// area is awarded without ball particles. If target is missing in that last case, index 0 is
    /// still sent.
    /// </summary>
    void OnPlayer_InHole()
    {
        GameAudioManager.Instance.PlaySound("lucky_hole_in_one");

        LuckyShotTargetArea area = null;
        int areaIndex = 0;

        if (IsFreeShotAvailable)
        {
            target.PlayHoleParticle();
        }
        else if (HolePrizeAvailable)
        {
            target.PlayHoleParticle();
            HolePrizeAvailable = false;
            AvailablePrizes--;
        }
        else if (target)
        {
            area = target.GetInnermostTargetArea();
            areaIndex = target.IndexOf(area);

            PlayArea(area, false);
        }

        PlayCamera();
        OnSendPrize(areaIndex);

        area = null;

        recentlyWin = true;
    }

    /// <summary>
    /// Treats a respawn-trigger hit as a miss: it reports -1 and restarts without waiting for the
    /// ball to stop.
    /// </summary>
    public void OnRespawnTriggerDetected()
    {
        recentlyWin = false;

        flyer.Setup(UIFlyerLuckyShot.ShotResultType.Lose);
        Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerLuckyShot>();

        OnSendPrize(-1);

        StartCoroutine(RestartFromRespawnTrigger());
    }

    /// <summary>
    /// -1 never highlights the page but is still sent as the result.
    /// </summary>
    void OnSendPrize(int areaIndex)
    {
        if (areaIndex != -1 && uiLuckyShotInGamePage != null)
        {
            uiLuckyShotInGamePage.SetPrizeAchieved(areaIndex);
        }

        OnLuckyShot.SendResult(areaIndex);
    }

    /// <summary>
    /// Responds to the server response after sending (user_lucky_shot), if the user has won the prize, it waits for the particles animation and opens the currency up popup or box popup
    /// </summary>
    /// <param name="data"></param>
    public void OnReceivePrize(golf.minigame_response data)
    {
        // Only for free shots is OnLuckyShot.UpdateRequest called, before the result is checked.
        if (IsFreeShotAvailable)
        {
            OnLuckyShot.UpdateRequest();
        }

        // Prize popups run only for a success result while connected.
        if (data.result == golf.minigame_response.result_enum.Success && !hasBeenDisconnected)
        {
            StartCoroutine(GetPrizeDelayed(data));
        }
    }

    /// <summary>
    /// Clamps the server id to 1..3 and pre-decrements it to a 0-based index. Example: 5 becomes 3,
    /// then 2; 0 becomes 1, then 0.
    /// </summary>
    private void SetSpawnPoint(int spawnPointId)
    {
        int newSpawnPointId = Mathf.Clamp(spawnPointId, 1, 3);
        player.SetStartPosition(--newSpawnPointId);
    }

    private void PlayCamera()
    {
        Manager<CameraManager>.Instance.SetGameCameraState(CameraManager.GameplaycameraState.Aereal);
    }

    /// <summary>
    /// A premium win uses up a prize and remembers the area, so AnimateRingOnGetPrize can remove it
    /// on the next Restart. A free win leaves the area in place.
    /// </summary>
    private void PlayArea(LuckyShotTargetArea area, bool playParticles = true)
    {
        // Remove area from UI setup and UI animation for next lucky shot.
        if (!IsFreeShotAvailable)
        {
            AvailablePrizes--;
            areaToRemove = area;
        }

        area.Play();

        if (playParticles)
        {
            if (target)
            {
                target.PlayBallEffectOnTargetArea(player.BallRigidbody.transform.position, area.Index);
            }
        }
    }

    /// <summary>
    /// Removes the remembered area at most once, then forgets it.
    /// </summary>
    public void AnimateRingOnGetPrize()
    {
        if (areaToRemove != null)
        {
            if (target)
            {
                target.RemoveAreaAnimated(areaToRemove);
                areaToRemove = null;
            }
        }
    }

    /// <summary>
    /// Each handler removes itself first, so showing the popup again never stacks handlers. A
    /// closed currency popup goes straight to Restart.
    /// </summary>
    void OnCurrencyPopup_HideEnd(UIObject ui)
    {
        ui.HideEnd -= OnCurrencyPopup_HideEnd;
        UIManager.Instance.Get<UIHeader>().EnableCurrencyButtons(false);
        StartCoroutine(Restart(0.0f));
    }

    /// <summary>
    /// The environment, hole, cameras, lights and premium particles are turned off while the box
    /// page is shown. The box page's hide handler is added before OpenBox, then the box matching
    /// the stored prize type is opened.
    /// </summary>
    void OnBoxPopup_HideEnd(UIObject ui)
    {
        ui.HideEnd -= OnBoxPopup_HideEnd;

        // Set current environment states to disabled.
        SetupEnvs(false);
        SetupCameras(false);
        SetupLights(false);
        SetupParticles(false);

        UIHeader uiHeader = UIManager.Instance.Show<UIHeader>();
        uiHeader.SetupLayout(UIHeader.Layout.ShowPageNameAndIcon);

        UIOpenBoxPage uiOpenBoxPage = UIManager.Instance.Get<UIOpenBoxPage>();
        uiOpenBoxPage.HideEnd += OnBoxPage_HideEnd;

        switch (minigameResultData.prize.type)
        {
            case golf.user_info_update.type_enum.ProgBag:
                TimedBoxConfig boxConfig = ConfigurationManager.Instance.BoxesConfigs.GetTimedBoxConfig((int)minigameResultData.timed_bag_id);
                Manager<BoxesManager>.Instance.OpenBox(boxConfig.Category, UIOpenBoxPage.FromPrizeSituation.GoldenShot);
                Manager<BoxesManager>.Instance.OnProgressiveChestResponse(minigameResultData.items_won);
                break;

            case golf.user_info_update.type_enum.ProgGoldenBag:
                BoxConfig boxConfig2 = ConfigurationManager.Instance.BoxesConfigs.GetBoxConfig((int)minigameResultData.timed_bag_id);
                Manager<BoxesManager>.Instance.OpenBox(boxConfig2.Category, UIOpenBoxPage.FromPrizeSituation.GoldenShot);
                Manager<BoxesManager>.Instance.OnProgressiveChestResponse(minigameResultData.items_won);
                break;
        }
    }

    /// <summary>
    /// Brings back what OnBoxPopup_HideEnd turned off, equips the minigame gear again and restarts
    /// after 0.5 s.
    /// </summary>
    void OnBoxPage_HideEnd(UIObject ui)
    {
        ui.HideEnd -= OnBoxPage_HideEnd;

        EquipItems();

        GameManager.Instance.Elements3DRef.OnPlayingEnter();

        // Set current environment states to enabled.
        SetupEnvs(true);
        SetupCameras(true);
        SetupLights(true);
        SetupParticles(true);

        StartCoroutine(Restart(0.5f));
    }

    private void SetRemainingTime()
    {
        UIManager.Instance.Get<UIMain>().LuckyShotButton.UpdateTime();
    }

    private void SetupCameras(bool enabled)
    {
        Manager<CameraManager>.Instance.MainCamera.enabled = enabled;
        Manager<CameraManager>.Instance.AmbientCamera.gameObject.SetActive(enabled);
    }

    private void SetupLights(bool enabled)
    {
        EnvData.CurrentEnvData.MainLight.enabled = enabled;
    }

    /// <summary>
    /// Uses the hole set in OnHoleLoaded.
    /// </summary>
    private void SetupEnvs(bool enabled)
    {
        EnvData.CurrentEnvData.Env.SetActive(enabled);
        hole.gameObject.SetActive(enabled);
    }

    private void SetupParticles(bool enabled)
    {
        target.SetupPremiumParticles(enabled);
    }

    /// <summary>
    /// Listener priority passed to the downloads manager; this listener always returns 0.
    /// </summary>
    public int GetPriority()
    {
        return 0;
    }

    public void OnRequestReceived()
    {

    }

    public void OnPackageDownloadStarted(string packageName)
    {
     
    }


    /// <summary>
    /// Only packages whose name starts with bundleName count. A success ends the wait only once
    /// both managers report the environment's bundles. An error shows a feedback message and also
    /// ends the wait, so Prepare goes on to load the scene.
    /// </summary>
    public void OnPackageDownloadEnded(string packageName, string error)
    {

        if (packageName.StartsWith(bundleName))
        {
            if (string.IsNullOrEmpty(error))
            {
                if (EnvAndHolesDownloadsManager.Get().AreAssetBundlesDownloaded(CurrentHoleConfig.EnvironmentId) &&
                    MonkeyDatabasesDownloadManager.Get().AreAssetBundlesDownloaded(CurrentHoleConfig.EnvironmentId))
                {
                    isloadingBundle = false;
                }
            }
            else
            {
                
                UIManager.Instance.Get<UIFeedbackMessage>().Setup(LocalizationManager.Instance.GetLocaleString("purchase_server_error"), false);
                UIManager.Instance.Show<UIFeedbackMessage>();
                isloadingBundle = false;
              
            }
        }
    }

    public void OnPackageLoadFromCacheStarted(string packageName)
    {

    }
    public void OnPackageLoadFromCacheEnded(string packageName)
    {

    }

    public void OnPackageLoadInRAMStarted(string packageName)
    {

    }

    public void OnPackageLoadInRAMEnded(string packageName)
    {

    }

    public void OnCurrentRequestsCompleted(bool newContentDownloaded)
    {

    }

    public void OnUpdateContentAllowed()
    {

    }

    /// <summary>
    /// isGold is the opposite of the free-shot flag at the moment of the shot.
    /// </summary>
    void SendLuckyShotAchievementEvent()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("isGold", !IsFreeShotAvailable);
        AchievementsManager.Instance.AchievementEvent<lucky_shot>(param);
    }
}
