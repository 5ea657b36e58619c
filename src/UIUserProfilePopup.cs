/*
 * Fills a profile popup with a player's avatar, flag, level, statistics and equipped ball and
 * clubs, and animates a zoomed view of the avatar. FillPlayer reads the local player from
 * PlayerData and the club and customization managers, while Fill reads a user_data record and
 * decides Sand and Ice locks by comparing the record's level with tier configs. Avatars come from
 * SpriteCacheManager, either at once or later through callbacks that are matched against the last
 * URL stored in avatarUrl. The zoom runs as two coroutines guarded by animatingZoomed; Update acts
 * as a timed fallback for the close controls, and OnBackButton closes the zoom before the popup.
 * Awake must run before any zoom, because it caches the zoomed image's CanvasGroup and target
 * position.
 */
using System.Collections.Generic;
using golf;
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIUserProfilePopup : UIPopup
{
    /// <summary>
    /// One display slot per terrain; entries are read by index 0, 1, 2 in the same Grass, Sand, Ice
    /// order as clubTypes and ClubsLocks.
    /// </summary>
    [System.Serializable]
    private struct ClubsInformation
    {
        public Text name;
        public Image icon;
        public Text level;
    }

    [Header("User Zoomed Image Section")]
    public RectTransform ZoomedImageContent;
    public Image ZoomedImage;
    public GameObject ZoomedImageGo;
    public UIUserElement uiUser;
    public CanvasGroup closeButtonCanvasGroup;
    public CanvasGroup bgClickableCanvasGroup;
    /// <summary>
    /// World position the zoomed content travels to. Awake copies it into zoomedImageStartPosition,
    /// and the Vector2 becomes a Vector3 with z = 0.
    /// </summary>
    public Vector2 startAbsolutePosition;
    [Header("User Section")]
    public Image ImgUserAvatar;
    public GameObject FlagRoot;
    public Image UserFlag;
    public Text TfUserName;
    public Text TfLevel;
    /// <summary>
    /// Frame of the small avatar. The zoom starts from and returns to its position, and its size
    /// times its local scale sets the content's collapsed scale.
    /// </summary>
    public RectTransform UserImageRoot;
    public Text TfUserId;

    [Header("Data Section")]
    [SerializeField]
    private Text TfTotalWinnings;

    [SerializeField]
    private Text TfWinRate;

    [SerializeField]
    private Text TfWinStreak;

    [SerializeField]
    private Text TfWorldRank;

    [SerializeField]
    private Text TfCountryRankRecord;

    [SerializeField]
    private Text tfHolesInOne;

    [SerializeField]
    private Text TfTotalWinningsValue;

    [SerializeField]
    private Text TfWinRateValue;

    [SerializeField]
    private Text TfWinStreakValue;

    [SerializeField]
    private Text TfWorldRankValue;

    [SerializeField]
    private Text TfCountryRankRecordValue;

    [SerializeField]
    private Text tfHolesInOneValue;

    [Header("Equipment Section")]
    [SerializeField]
    private Image IconBall;

    [SerializeField]
    private Text TfBallLabel;

    [SerializeField]
    private Text tfEquipmentLabel;

    /// <summary>
    /// Lock overlays indexed like clubs: 0 Grass, 1 Sand, 2 Ice. They are only toggled when their
    /// state has to change.
    /// </summary>
    [SerializeField]
    private List<GameObject> ClubsLocks;

    [SerializeField]
    private GameObject BallRoot;

    [SerializeField]
    private List<ClubsInformation> clubs;

    public GameObject BtZoomGo;
    public Button zoomButton;
    /// <summary>
    /// Order matters: SetClubs uses the index in this array as the index into clubs and ClubsLocks.
    /// </summary>
    private TerrainType[] clubTypes = new[] { TerrainType.Grass, TerrainType.Sand, TerrainType.Ice };

    private string userId;

    /// <summary>
    /// Set from the display name prefix "Guest_" in both fill methods; OnAvatarReceived then shows
    /// the default avatar and keeps zoom disabled.
    /// </summary>
    private bool isGuest;

    /// <summary>
    /// True while a zoom coroutine runs, so that zoom taps and close signals are ignored instead of
    /// starting a second, overlapping coroutine.
    /// </summary>
    private bool animatingZoomed;

    /// <summary>
    /// URL of the latest avatar request. Every cache callback compares its requestedUrl with this
    /// value, so a response for an older request is dropped.
    /// </summary>
    private string avatarUrl = string.Empty;

    /// <summary>
    /// Target position of the zoomed content; it is set only in Awake.
    /// </summary>
    private Vector3 zoomedImageStartPosition;

    /// <summary>
    /// Length in seconds of the move/scale phase. Added to closeButtonzoomedImageAnimDuration, it
    /// gives the 0.45 s threshold that Update checks.
    /// </summary>
    private float zoomedImageAnimDuration = 0.25f;

    private CanvasGroup zoomedImageCanvasGroup;

    /// <summary>
    /// Time.time when the last zoom-in started. Update measures elapsed time from it while
    /// openAnimationFlag is set.
    /// </summary>
    private float openAnimationStartTime;

    private bool openAnimationFlag;

    private float closeButtonzoomedImageAnimDuration = 0.2f;

    /// <summary>
    /// Fills the popup for the local player, requesting the small avatar tier and taking club state
    /// from ClubsManager through SetClubs.
    /// </summary>
    public void FillPlayer()
    {
        userId = PlayerData.Instance.Id;
        GameActivityUserDetails activityDetails = PlayerData.Instance.ActivityDetails;
        CoreUserDetails coreDetails = PlayerData.Instance.CoreDetails;

        // Any name starting with "Guest_" counts as a guest, e.g. "Guest_123"; every other name
        // does not.
        if (!coreDetails.DisplayName.StartsWith("Guest_"))
        {
            this.isGuest = false;
        }
        else
        {
            this.isGuest = true;
        }

        var category = SpriteCacheManager.TEMPORARY_CATEGORY;
        avatarUrl = UserAvatar.GetAvatarUrl(coreDetails.Id, UserAvatar.SizeTier.Small);
        // Returns a sprite at once if the URL is cached; otherwise one of the two callbacks fires
        // later with the same URL.
        var spriteFromCache = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, category, new System.Action<Sprite, string>(this.OnAvatarReceived), new System.Action<string>(this.OnAvatarFailedReceived));
        // Until a sprite arrives the default avatar is shown and zoom is disabled;
        // OnAvatarReceived turns zoom back on for non-guests.
        if (!spriteFromCache)
        {
            this.ImgUserAvatar.sprite = PlayerData.Instance.DefaultAvatarSprite;
            this.BtZoomGo.SetActive(false);
            this.zoomButton.interactable = false;
        }
        else
        {
            this.ImgUserAvatar.sprite = spriteFromCache;
        }

        FlagRoot.SetActive(true);
        // The flag sprite is looked up in the sprite database using the country code as its key.
        UserFlag.sprite = DatabaseHandler.GetDatabaseOfType<SpriteDatabase>().Get<Sprite>(activityDetails.CountryCode);
        TfLevel.text = activityDetails.Level.ToString();
        //reach the next leve
        int xpNeededForNextLevel =
            ConfigurationManager.Instance.XpProgressionConfigs.progressDictionary[
                    PlayerData.Instance.ActivityDetails.Level]
                .XpNeededForNextLevel;
        // The label reads as the localized "profile_id" text, a colon, and the raw id.
        TfUserId.text = LocalizationManager.Instance.GetLocaleString("profile_id") + ": " + userId;
        TfUserName.text = coreDetails.DisplayName;
        tfEquipmentLabel.text = LocalizationManager.Instance.GetLocaleString("profile_equipment");
        
        // Total winnings are formatted with group separators before display.
        var winnings = StringUtils.FormatGroupSeparator(activityDetails.TotalWinnings);
        string winStreak = LocalizationManager.Instance.GetLocaleString("profile_win_streak_value");
        
        // The template's "$V" is replaced by the current streak and "$R" by the best streak, e.g.
        // 3 and 8 give the template with 3 and 8 filled in.
        winStreak = winStreak.Replace("$V", activityDetails.WinStreak.ToString());
        winStreak = winStreak.Replace("$R", activityDetails.BestWinStreak.ToString());
        
        // Rounded percentage of games won. For example, 7 won of 9 played gives 77.78, which
        // rounds to "78%". Zero games played gives "0%" without dividing.
        string winRate = activityDetails.GamesPlayed > 0 ? Mathf.Round((float)activityDetails.GamesWon / activityDetails.GamesPlayed * 100f).ToString("F0") + "%" : "0%";

        int global = activityDetails.BestRankGlobal;
        int country = activityDetails.BestRankCountry;

        // A best rank of 0 or below means no rank and shows "-"; 12 shows "#12".
        string globalRank = global > 0 ? "#" + global : "-";
        string countryRank = country > 0 ? "#" + country : "-";
        
        var Winningsstr = LocalizationManager.Instance.GetLocaleString("profile_total_winnings");
        string winRateStr = LocalizationManager.Instance.GetLocaleString("profile_games_won_value");
        winRateStr = winRateStr.Replace("$W", activityDetails.GamesWon.ToString());
        winRateStr = winRateStr.Replace("$P", activityDetails.GamesPlayed.ToString());

        TfTotalWinnings.text = Winningsstr;
        TfWinRate.text = LocalizationManager.Instance.GetLocaleString("profile_win_percentage");
        TfWinStreak.text = LocalizationManager.Instance.GetLocaleString("profile_win_streak");
        TfWorldRank.text = LocalizationManager.Instance.GetLocaleString("profile_world_rank_record");
        TfCountryRankRecord.text = LocalizationManager.Instance.GetLocaleString("profile_country_rank_record");
        tfHolesInOne.text = LocalizationManager.Instance.GetLocaleString("profile_holes_in_one");

        TfTotalWinningsValue.text = winnings;
        // The value reads as the percentage followed by the localized "$W of $P"-style count in
        // parentheses, e.g. "78% (…7…9…)".
        TfWinRateValue.text = winRate + " (" + winRateStr + ")";
        TfWinStreakValue.text = winStreak;
        TfWorldRankValue.text = globalRank;
        TfCountryRankRecordValue.text = countryRank;
        // Concatenating with an empty string converts the integer count to text.
        tfHolesInOneValue.text = string.Empty + activityDetails.HolesInOne;
        // Equipped items of the BALL customization slot. Only entries whose type is the ball skin
        // are shown, and if several match, the last one wins.
        List<int> equipmentItems = Manager<PlayerCustomizationDataManager>.Get().GetCustomizationHandlerForSlot(CustomizationConstants.CustomizationItemSlotType.BALL).GetEquippedItems();
        foreach (var id in equipmentItems)
        {
            CustomizationItemData data = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(id);
            if (data.Type.ID == CustomizationConfigurationTypeStepCell.BALL_SKIN_ID)
            {
                // The icon comes from Model first, then OtherModel, and is null when neither
                // exists.
                Sprite icon = data.Model ? data.Model.EquipIcon : data.OtherModel ? data.OtherModel.EquipIcon : null;

                if (icon != null)
                {
                    IconBall.sprite = icon;
                    IconBall.color = Color.white;
                }
                else
                {
                    // With no icon, the image is made fully transparent instead of being hidden,
                    // so its layout space stays.
                    IconBall.color = new Color(0,0,0,0);
                }
                TfBallLabel.text = LocalizationManager.Instance.GetLocaleString(data.Tag);
                BallRoot.SetActive(true);

                // Without any model the whole ball section is hidden again right after being
                // shown, and the item id is logged.
                if (!data.Model && !data.OtherModel)
                {
                    BallRoot.SetActive(false);
                    Debug.LogError("model is null " + data.ID);
                }
            }
        }

        // Club slots are filled last, from ClubsManager rather than from the player's data
        // objects.
        this.SetClubs();
    }

    /// <summary>
    /// Fills the three club slots from the locally equipped clubs. It needs at least three entries
    /// in both clubs and ClubsLocks.
    /// </summary>
    private void SetClubs()
    {
        // Names are set for all three slots even when a slot's club is missing below.
        clubs[0].name.text = LocalizationManager.Instance.GetLocaleString("card_grass");
        clubs[1].name.text = LocalizationManager.Instance.GetLocaleString("card_sand");
        clubs[2].name.text = LocalizationManager.Instance.GetLocaleString("card_ice");
        string levelString = LocalizationManager.Instance.GetLocaleString("level_label");

        for (int i = 0; i < clubTypes.Length; i++)
        {
            // A terrain with no equipped club keeps whatever level text, icon and lock the slot
            // already had.
            var club = Manager<ClubsManager>.Instance.GetEquippedClubForTerrainType(clubTypes[i]);

            if (club == null)
            {
                continue;
            }

            // The lock state comes from ClubsManager, not from a level comparison as in Fill.
            if (Manager<ClubsManager>.Instance.IsClubTypeUnlocked(clubTypes[i]))
            {
                // The club is fetched again by its config id, and that instance provides the tag
                // and icon.
                club = Manager<ClubsManager>.Instance.GetClub(club.Config.Id);
                clubs[i].level.text = LocalizationManager.Instance.GetLocaleString(club.Config.Tag + "_name");
                Sprite icon = club.GetClubIconForUi();
                if (icon != null)
                {
                    clubs[i].icon.sprite = icon;
                    clubs[i].icon.color = Color.white;
                }
                else
                {
                    clubs[i].icon.color = new Color(0,0,0,0);
                }
                clubs[i].icon.enabled = true;

                // Unlocked: the level text shows the club's localized "<tag>_name" and the lock
                // overlay is hidden.
                if (ClubsLocks[i].activeSelf)
                {
                    ClubsLocks[i].SetActive(false);
                }
            }
            else
            {
                // Locked: the slot shows the localized "menu_locked" text, shows the overlay and
                // hides the icon.
                clubs[i].level.text = LocalizationManager.Instance.GetLocaleString("menu_locked");
                if (!ClubsLocks[i].activeSelf)
                {
                    ClubsLocks[i].SetActive(true);
                }

                this.clubs[i].icon.enabled = false;
            }
        }
    }

    /// <summary>
    /// Fills the popup from a user_data record, using the large avatar tier; the ball and clubs
    /// come from the record's equipped_items.
    /// </summary>
    public void Fill(user_data userData)
    {
        userId = userData.user_id;

        if (!userData.display_name.StartsWith("Guest_"))
        {
            this.isGuest = false;
        }
        else
        {
            this.isGuest = true;
        }

        TfUserId.text = LocalizationManager.Instance.GetLocaleString("profile_id") + ": " + userData.user_id;
        TfUserName.text = userData.display_name;
        UserFlag.sprite = DatabaseHandler.GetDatabaseOfType<SpriteDatabase>().Get<Sprite>(userData.country_code);
        TfLevel.text = userData.level.ToString();

        // The large tier matches the URL that Signal_OnZoomReleased builds, so the zoom request
        // reuses the same avatarUrl value.
        this.avatarUrl = UserAvatar.GetAvatarUrl(userId, UserAvatar.SizeTier.Large);
        var category = SpriteCacheManager.TEMPORARY_CATEGORY;
        var spriteFromCache = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, category, new System.Action<Sprite, string>(this.OnAvatarReceived), new System.Action<string>(this.OnAvatarFailedReceived));
        if (!spriteFromCache)
        {
            this.ImgUserAvatar.sprite = PlayerData.Instance.DefaultAvatarSprite;
            this.BtZoomGo.SetActive(false);
            this.zoomButton.interactable = false;
        }
        else
        {
            this.ImgUserAvatar.sprite = spriteFromCache;
        }

        tfEquipmentLabel.text = LocalizationManager.Instance.GetLocaleString("profile_equipment");

        var winnings = StringUtils.FormatGroupSeparator(userData.total_winnings);
        string winStreak = LocalizationManager.Instance.GetLocaleString("profile_win_streak_value");
        winStreak = winStreak.Replace("$V", userData.win_streak.ToString());
        winStreak = winStreak.Replace("$R", userData.best_win_streak.ToString());
        string winRate = userData.games_played > 0 ? Mathf.Round((float)userData.games_won / userData.games_played * 100f).ToString("F0") + "%" : "0%";

        int global = userData.best_rank_global;
        int country = userData.best_rank_country;

        string globalRank = global > 0 ? "#" + global : "-";
        string countryRank = country > 0 ? "#" + country : "-";
        
        var Winningsstr = LocalizationManager.Instance.GetLocaleString("profile_total_winnings");
        string winRateStr = LocalizationManager.Instance.GetLocaleString("profile_games_won_value");

        winRateStr = winRateStr.Replace("$W", userData.games_won.ToString());
        winRateStr = winRateStr.Replace("$P", userData.games_played.ToString());

        TfTotalWinnings.text = Winningsstr;
        TfWinRate.text = LocalizationManager.Instance.GetLocaleString("profile_win_percentage");
        TfWinStreak.text = LocalizationManager.Instance.GetLocaleString("profile_win_streak");
        TfWorldRank.text = LocalizationManager.Instance.GetLocaleString("profile_world_rank_record");
        TfCountryRankRecord.text = LocalizationManager.Instance.GetLocaleString("profile_country_rank_record");
        tfHolesInOne.text = LocalizationManager.Instance.GetLocaleString("profile_holes_in_one");

        TfTotalWinningsValue.text = winnings;
        TfWinRateValue.text = winRate + " (" + winRateStr + ")";
        TfWinStreakValue.text = winStreak;
        TfWorldRankValue.text = globalRank;
        TfCountryRankRecordValue.text = countryRank;
        tfHolesInOneValue.text = string.Empty + userData.holes_in_one;

        // With no ball items the ball section is left as a previous fill set it.
        if (userData.equipped_items.ball_items.Count > 0)
        {
            foreach (var id in userData.equipped_items.ball_items)
            {
                // Only ids that ProductIdsMapper reports as skins are shown; if several qualify,
                // the last one wins.
                if (ProductIdsMapper.ProductIsSkin(id))
                {
                    CustomizationItemData data = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(id);
                    Sprite icon = data.Model ? data.Model.EquipIcon : data.OtherModel ? data.OtherModel.EquipIcon : null;

                    if (icon != null)
                    {
                        IconBall.sprite = icon;
                        IconBall.color = Color.white;
                    }
                    else
                    {
                        IconBall.color = new Color(0,0,0,0);
                    }
                    TfBallLabel.text = LocalizationManager.Instance.GetLocaleString(data.Tag);
                    BallRoot.SetActive(true);
                
                    if (!data.Model && !data.OtherModel)
                    {
                        BallRoot.SetActive(false);
                        Debug.LogError("model is null " + data.ID);
                    }
                }
            }
        }
        // Slot names are set before the clubs loop, so they appear even when the record has no
        // clubs.
        clubs[0].name.text = LocalizationManager.Instance.GetLocaleString("card_grass");
        clubs[1].name.text = LocalizationManager.Instance.GetLocaleString("card_sand");
        clubs[2].name.text = LocalizationManager.Instance.GetLocaleString("card_ice");

        // Slots are chosen by each club's terrain, not by list position. A club id that
        // ClubsManager does not know is skipped, and two clubs of one terrain leave the later one
        // shown.
        if (userData.equipped_items.clubs.Count > 0)
        {
            for (int i = 0; i < userData.equipped_items.clubs.Count; i++)
            {
                Club club = Manager<ClubsManager>.Instance.GetClub(userData.equipped_items.clubs[i]);
                
                if (club == null)
                {
                    continue;
                }

                switch (club.Terrain)
                {
                    // Grass has no level check here, so a Grass club is always shown unlocked.
                    case TerrainType.Grass:
                        clubs[0].level.text = LocalizationManager.Instance.GetLocaleString(club.Config.Tag + "_name");
                        Sprite icon = club.GetClubIconForUi();
                        if (icon != null)
                        {
                            clubs[0].icon.sprite = icon;
                            clubs[0].icon.color = Color.white;
                        }
                        else
                        {
                            clubs[0].icon.color = new Color(0,0,0,0);
                        }
                        clubs[0].icon.enabled = true;

                        if (ClubsLocks[0].activeSelf)
                        {
                            ClubsLocks[0].SetActive(false);
                        }
                        break;
                    case TerrainType.Sand:
                        // Sand unlocks when the record's level reaches the tier's LevelLock. For
                        // example, with LevelLock 10, level 10 shows the club and level 9 shows
                        // "menu_locked".
                        TierConfig clubTierUnlockSand =
                            ConfigurationManager.Instance.TiersConfigs.TiersConfigByID[ClubsManager.SAND_TIER_ID];
                        if (userData.level >= clubTierUnlockSand.LevelLock)
                        {
                            clubs[1].level.text = LocalizationManager.Instance.GetLocaleString(club.Config.Tag+"_name");
                            icon = club.GetClubIconForUi();
                            if (icon != null)
                            {
                                clubs[1].icon.sprite = icon;
                                clubs[1].icon.color = Color.white;
                            }
                            else
                            {
                                clubs[1].icon.color = new Color(0,0,0,0);
                            }
                            clubs[1].icon.enabled = true;

                            if (ClubsLocks[1].activeSelf)
                            {
                                ClubsLocks[1].SetActive(false);
                            }
                        }
                        else
                        {
                            clubs[1].level.text = LocalizationManager.Instance.GetLocaleString("menu_locked");
                            if (!ClubsLocks[1].activeSelf)
                            {
                                ClubsLocks[1].SetActive(true);
                            }

                            clubs[1].icon.enabled = false;
                        }
                        break;
                    case TerrainType.Ice:
                        // Same rule as Sand, using the Ice tier's LevelLock.
                        TierConfig clubTierUnlockIce =
                            ConfigurationManager.Instance.TiersConfigs.TiersConfigByID[ClubsManager.ICE_TIER_ID];
                        if (userData.level >= clubTierUnlockIce.LevelLock)
                        {
                            clubs[2].level.text = LocalizationManager.Instance.GetLocaleString(club.Config.Tag + "_name");
                            icon = club.GetClubIconForUi();
                            if (icon != null)
                            {
                                clubs[2].icon.sprite = icon;
                                clubs[2].icon.color = Color.white;
                            }
                            else
                            {
                                clubs[2].icon.color = new Color(0,0,0,0);
                            }
                            clubs[2].icon.enabled = true;

                            if (ClubsLocks[2].activeSelf)
                            {
                                ClubsLocks[2].SetActive(false);
                            }
                        }
                        else
                        {
                            clubs[2].level.text = LocalizationManager.Instance.GetLocaleString("menu_locked");
                            if (!ClubsLocks[2].activeSelf)
                            {
                                ClubsLocks[2].SetActive(true);
                            }

                            clubs[2].icon.enabled = false;
                        }
                        break;
                    // A club whose terrain is none of the three fills no slot and logs an error.
                    default:
                        Debug.LogError("Terrain not set");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Opens the zoom: requests the large avatar in the permanent cache category and starts the
    /// zoom-in coroutine unless one is already running.
    /// </summary>
    public void Signal_OnZoomReleased()
    {
        // Reassigning avatarUrl changes which callbacks are accepted. After FillPlayer, whose
        // small-tier URL differs, a small avatar that arrives after this point is ignored by
        // OnAvatarReceived.
        avatarUrl = UserAvatar.GetAvatarUrl(userId, UserAvatar.SizeTier.Large);
        var category = SpriteCacheManager.PERMANENT_CATEGORY;
        var spriteFromCache = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, category, new System.Action<Sprite, string>(this.OnZoomedAvatarReceived), new System.Action<string>(this.OnZoomedAvatarFailedReceived));
        
        if (!spriteFromCache)
        {
            // On a cache miss the zoom first shows the current small avatar;
            // OnZoomedAvatarReceived swaps in the large one when it arrives.
            this.ZoomedImage.sprite = this.ImgUserAvatar.sprite;
        }
        else
        {
            this.ZoomedImage.sprite = spriteFromCache;
        }

        if (!animatingZoomed)
        {
            StartCoroutine(this.AnimateZoomedImageIn());
        }
    }

    /// <summary>
    /// Starts the zoom-out coroutine; it is ignored while any zoom animation is running.
    /// </summary>
    public void Signal_OnZoomObjectClosed()
    {       
        if (!animatingZoomed)
        {
            StartCoroutine(this.AnimateZoomedImageOut());
        }
    }

    /// <summary>
    /// Applies an asynchronously loaded avatar only if it answers the latest request; guests always
    /// get the default avatar and no zoom.
    /// </summary>
    private void OnAvatarReceived(Sprite avatarSprite, string requestedUrl)
    {
        if (this.avatarUrl != requestedUrl)
        {
            return;
        }
        if (isGuest)
        {
            this.ImgUserAvatar.sprite = PlayerData.Instance.DefaultAvatarSprite;
            this.BtZoomGo.SetActive(false);
            this.zoomButton.interactable = false;
        }
        else
        {
            this.BtZoomGo.SetActive(true);
            this.zoomButton.interactable = true;
            this.ImgUserAvatar.sprite = avatarSprite;
            this.ImgUserAvatar.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Replaces the zoomed sprite when the large avatar arrives for the current URL; the small
    /// avatar image is left unchanged.
    /// </summary>
    private void OnZoomedAvatarReceived(Sprite avatarSprite, string requestedUrl)
    {
        if (this.avatarUrl != requestedUrl)
        {
            return;
        }
        this.ZoomedImage.sprite = avatarSprite;
    }

    private void OnZoomedAvatarFailedReceived(string requestedUrl)
    {
        if (this.avatarUrl != requestedUrl)
        {
            return;
        }
    }

    /// <summary>
    /// On a failed load for the current URL the default avatar is shown and the image is made
    /// visible.
    /// </summary>
    private void OnAvatarFailedReceived(string requestedUrl)
    {
        if (this.avatarUrl != requestedUrl)
        {
            return;
        }
        this.ImgUserAvatar.sprite = PlayerData.Instance.DefaultAvatarSprite;
        this.ImgUserAvatar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Zoom-in: first 0.25 s moving, scaling and growing the content from the small avatar to the
    /// target position, then 0.2 s fading in the close button. The close controls are
    /// non-interactable until the end.
    /// </summary>
    private System.Collections.IEnumerator AnimateZoomedImageIn()
    {
        // Starting time and flag let Update re-enable the close controls once 0.45 s have passed.
        this.openAnimationStartTime = Time.time;
        this.openAnimationFlag = true;
        this.ZoomedImageGo.SetActive(true);
        this.ZoomedImageContent.gameObject.SetActive(true);
        this.closeButtonCanvasGroup.interactable = false;
        this.closeButtonCanvasGroup.alpha = 0f;
        this.bgClickableCanvasGroup.interactable = false;
        this.bgClickableCanvasGroup.alpha = 0f;
        this.zoomedImageCanvasGroup.alpha = 0f;
        var startPosition = this.zoomedImageStartPosition;
        float time = 0f;
        // The content starts exactly over the small avatar, so the zoom appears to grow out of it.
        this.ZoomedImageContent.position = this.UserImageRoot.position;

        // Ratio of the small avatar's on-screen size to the zoomed image's size. For example, a
        // 100-wide root at scale 1 and a 400-wide image give 0.25, so the content starts at
        // quarter scale and eases to 1.
        float ratioWidth = (this.UserImageRoot.rect.width * this.UserImageRoot.localScale.x) / this.ZoomedImage.rectTransform.rect.width;
        float ratioHeight = (this.UserImageRoot.rect.height * this.UserImageRoot.localScale.y) / this.ZoomedImage.rectTransform.rect.height;
        this.ZoomedImageContent.localScale = new Vector3(ratioWidth, ratioHeight, 1);
        // The mask grows to 1.7 times its current size, e.g. 200 becomes 340.
        // AnimateZoomedImageOut divides by 1.7 to restore it.
        float maskFinalWidth = this.ZoomedImageContent.rect.width * 1.7f;
        float maskFinalHeight = this.ZoomedImageContent.rect.height * 1.7f;
        float maskInitialWidth = this.ZoomedImageContent.rect.width;
        float maskInitialHeight = this.ZoomedImageContent.rect.height;

        // The flag is raised only after setup, and it stays up until one extra frame after the
        // close controls are enabled.
        this.animatingZoomed = true;

        while (time < this.zoomedImageAnimDuration)
        {

            // The image fades in over the first 5% of the duration: the progress fraction is eased
            // against a 0.05 duration, so with 0.25 s it is opaque after about 0.0125 s.
            if (time / this.zoomedImageAnimDuration <= 0.05)
            {
                this.zoomedImageCanvasGroup.alpha = DALTETEC.Math.DALTETECEasing.EaseInQuad(time / this.zoomedImageAnimDuration, 0f, 1f, 0.05f);
            }
            else if (this.zoomedImageCanvasGroup.alpha != 1f)
            {
                this.zoomedImageCanvasGroup.alpha = 1f;
            }

            // Each value is eased with (elapsed time, start value, change, duration): x runs from
            // the avatar's x to the target x.
            float newX = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time, 
                this.UserImageRoot.position.x,
                startPosition.x - this.UserImageRoot.position.x, 
                this.zoomedImageAnimDuration
            );

            // y uses an ease-out while x uses an ease-in, so the content follows a curved path
            // instead of a straight line.
            float newY = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time, 
                this.UserImageRoot.position.y,
                startPosition.y - this.UserImageRoot.position.y, 
                this.zoomedImageAnimDuration
            );

            this.ZoomedImageContent.position = new Vector3(newX, newY, this.ZoomedImageContent.position.z);

            // Scale eases from the start ratio back to 1, so when the move ends the content is
            // shown at full size.
            float newScaleX = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time, 
                ratioWidth, 
                1f - ratioWidth, 
                this.zoomedImageAnimDuration
            );

            float newScaleY = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time, 
                ratioHeight, 
                1f - ratioHeight, 
                this.zoomedImageAnimDuration
            );

            this.ZoomedImageContent.localScale = new Vector3(newScaleX, newScaleY, 1);

            // The mask size eases from its current size to the 1.7-times size computed above.
            float newMaskWidth = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time,
                maskInitialWidth, 
                maskFinalWidth - maskInitialWidth, 
                this.zoomedImageAnimDuration
            );

            float newMaskHeight = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time, 
                maskInitialHeight, 
                maskFinalHeight - maskInitialHeight, 
                this.zoomedImageAnimDuration
            );


            this.ZoomedImageContent.sizeDelta = new Vector2(newMaskWidth, newMaskHeight);

            // The background fades in over the second half. The progress minus 0.5 is eased
            // against a 0.5 duration, so at 0.125 s of 0.25 s it starts at 0.
            if (time / this.zoomedImageAnimDuration >= 0.5f)
            {
                this.bgClickableCanvasGroup.alpha = DALTETEC.Math.DALTETECEasing.EaseOutQuad(time / this.zoomedImageAnimDuration - 0.5f, 0f, 1f, 0.5f);
            }

            // Time advances by frame delta, so the loop ends on the first frame at or past the
            // duration. The values after the loop then snap everything to the exact end state.
            time += Time.deltaTime;

            yield return null;
        }

        zoomedImageCanvasGroup.alpha = 1;
        this.ZoomedImageContent.position = this.zoomedImageStartPosition;
        this.ZoomedImageContent.localScale = new Vector3(1, 1, 1);
        this.ZoomedImageContent.sizeDelta = new Vector2(maskFinalWidth, maskFinalHeight);

        //CLOSE BUTTON ANIMATION

        time = 0f;

        // Second phase: the close button fades from 0 to 1 over 0.2 s.
        while (time < this.closeButtonzoomedImageAnimDuration)
        {

            this.closeButtonCanvasGroup.alpha = DALTETEC.Math.DALTETECEasing.EaseOutQuad(time, 0f, 1f, this.closeButtonzoomedImageAnimDuration);

            time += Time.deltaTime;

            yield return null;
        }
        // Both controls end opaque and clickable; the same end state is forced by Update if this
        // point has not been reached in time.
        closeButtonCanvasGroup.alpha = 1;
        closeButtonCanvasGroup.interactable = true;
        bgClickableCanvasGroup.interactable = true;
        bgClickableCanvasGroup.alpha = 1f;

        yield return null;
        
        this.animatingZoomed = false;
    }

    /// <summary>
    /// Zoom-out: it first fades out the close button over 0.2 s, then reverses the move, scale and
    /// mask growth over 0.25 s, fading the image during the last quarter.
    /// </summary>
    private System.Collections.IEnumerator AnimateZoomedImageOut()
    {          
        this.closeButtonCanvasGroup.interactable = false;
        this.bgClickableCanvasGroup.interactable = false;
        this.animatingZoomed = true;
        float time = 0f;
        var startPosition = this.zoomedImageStartPosition;
        // The zoom-out starts from the current scale and not from 1, so it works from wherever the
        // content currently is.
        var startScale = this.ZoomedImageContent.localScale;

        // The same on-screen size ratio as in the zoom-in, used here as the final scale so the
        // content shrinks back onto the small avatar.
        float ratioWidth = (this.UserImageRoot.rect.width * this.UserImageRoot.localScale.x) / this.ZoomedImage.rectTransform.rect.width;
        float ratioHeight = (this.UserImageRoot.rect.height * this.UserImageRoot.localScale.y) / this.ZoomedImage.rectTransform.rect.height;

        float maskStartWidth = this.ZoomedImageContent.rect.width;
        float maskStartHeight = this.ZoomedImageContent.rect.height;
        // Dividing by 1.7 undoes the zoom-in growth, e.g. 340 becomes 200.
        float maskFinalWidth = this.ZoomedImageContent.rect.width / 1.7f;
        float maskFinalHeight = this.ZoomedImageContent.rect.height / 1.7f;

        while (time < this.closeButtonzoomedImageAnimDuration)
        {

            this.closeButtonCanvasGroup.alpha = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time,
                1f,
                -1f,
                this.closeButtonzoomedImageAnimDuration
            );

            time += Time.deltaTime;

            yield return null;
        }

        // The background is not faded; it vanishes at once together with the end of the
        // close-button fade.
        this.closeButtonCanvasGroup.alpha = 0f;
        this.bgClickableCanvasGroup.alpha = 0f;

        time = 0f;

        // Mirror of the zoom-in path: x now eases out and y eases in, so the return curve retraces
        // the opening one.
        while (time < this.zoomedImageAnimDuration)
        {      
            float newX = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time,
                startPosition.x,
                this.UserImageRoot.position.x - startPosition.x,
                this.zoomedImageAnimDuration
            );

            float newY = DALTETEC.Math.DALTETECEasing.EaseInQuad(
                time, 
                startPosition.y,
                this.UserImageRoot.position.y - startPosition.y, 
                this.zoomedImageAnimDuration
            );

            this.ZoomedImageContent.position = new Vector3(newX, newY, this.ZoomedImageContent.position.z);

            float newScaleX = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time, 
                startScale.x, 
                ratioWidth - startScale.x, 
                this.zoomedImageAnimDuration
            );

            float newScaleY = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time,
                startScale.y, 
                ratioHeight - startScale.y, 
                this.zoomedImageAnimDuration
            );

            this.ZoomedImageContent.localScale = new Vector3(newScaleX, newScaleY, 1);

            float newMaskWidth = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time, 
                maskStartWidth, 
                maskFinalWidth - maskStartWidth, 
                this.zoomedImageAnimDuration
            );

            float newMaskHeight = DALTETEC.Math.DALTETECEasing.EaseOutQuad(
                time, 
                maskStartHeight, 
                maskFinalHeight - maskStartHeight, 
                this.zoomedImageAnimDuration
            );


            this.ZoomedImageContent.sizeDelta = new Vector2(newMaskWidth, newMaskHeight);

            // The image fades only in the last quarter: the progress minus 0.75 is eased over
            // 0.25, so it goes from 1 at 75% to 0 at the end.
            if (time / this.zoomedImageAnimDuration >= 0.75)
            {
                zoomedImageCanvasGroup.alpha = DALTETEC.Math.DALTETECEasing.EaseOutQuad(time / this.zoomedImageAnimDuration - 0.75f, 1f, -1f, 0.25f);
            }

            time += Time.deltaTime;

            yield return null;
        }

        // After the end state is snapped, the zoom objects are hidden and the flag is cleared.
        this.zoomedImageCanvasGroup.alpha = 0f;
        this.ZoomedImageContent.position = this.UserImageRoot.position;
        this.ZoomedImageContent.localScale = new Vector3(ratioWidth, ratioHeight, 1);
        this.ZoomedImageContent.sizeDelta = new Vector2(maskFinalWidth, maskFinalHeight);
        this.animatingZoomed = false;
        ZoomedImageContent.gameObject.SetActive(false);
        this.ZoomedImageGo.SetActive(false);
        // While hidden, the content is left at the target position; the next zoom-in moves it back
        // over the small avatar before it becomes visible.
        this.ZoomedImageContent.position = this.zoomedImageStartPosition;
        yield return null;
    }

    /// <summary>
    /// Caches the zoomed image's CanvasGroup and target position; both zoom coroutines depend on
    /// these values.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.zoomedImageCanvasGroup = this.ZoomedImageContent.GetComponent<CanvasGroup>();
        this.zoomedImageStartPosition = this.startAbsolutePosition;
    }

    /// <summary>
    /// Fallback for the zoom-in: once 0.45 s (0.25 + 0.2) have passed since it started while the
    /// zoom is showing, it makes the close button and background opaque and clickable if they are
    /// not yet.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (this.ZoomedImageGo.activeSelf && this.openAnimationFlag)
        {
            float time = Time.time - this.openAnimationStartTime;

            if (time > (this.zoomedImageAnimDuration + this.closeButtonzoomedImageAnimDuration))
            {
                this.openAnimationFlag = false;
                if (!this.closeButtonCanvasGroup.interactable)
                {
                    this.closeButtonCanvasGroup.alpha = 1f;
                    this.closeButtonCanvasGroup.interactable = true;
                }
                if (!this.bgClickableCanvasGroup.interactable)
                {
                    this.bgClickableCanvasGroup.interactable = true;
                    this.bgClickableCanvasGroup.alpha = 1f;
                }
            }
        }
    }

    /// <summary>
    /// The back button closes an open zoom first; only when no zoom is showing does it close the
    /// popup.
    /// </summary>
    public override void OnBackButton()
    {
        if (ZoomedImageGo.activeSelf)
        {
            Signal_OnZoomObjectClosed();
        }
        else
        {
            base.OnBackButton();
        }
    }
}
