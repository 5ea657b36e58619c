/*
 * Runs the in-game lucky shot screen as a small state machine over LuckyShotState, switching
 * between a free page and a premium page. On each show it picks the state from LuckyShotManager's
 * free-shot and remaining-prize values and from the player's owned shots, and applies any prize
 * index stored by SetPrizeAchieved. SetupPrizes fills the prize slots from config and marks the
 * won ones. The premium button spends a free shot or an owned shot, or else starts a purchase.
 * While enabled, UpdateContent listens for changes to owned shots so that a newly bought shot is
 * spent at once. Quitting resets the state to Entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UILuckyShotInGamePage : UIPage
{

    enum LuckyShotState
    {
        Entered,
        Free,
        PremiumPay,
        PremiumShot,
        Finished
    }


    [SerializeField] private Button btFree;
    [SerializeField] private GameObject FreePage;
    [SerializeField] private UIPrizeLuckyShot[] FreePrizes;

    [SerializeField] private Button btPremium;
    [SerializeField] private GameObject PremiumPage;
    [SerializeField] private UIPrizeLuckyShot[] PremiumPrizes;
    [SerializeField] private GameObject PayContent;
    [SerializeField] private GameObject ShotContent;
    [SerializeField] private GameObject Badge;

    [SerializeField] private GameObject EndLabel;

    [SerializeField] private Animation SpinAnimation;
    [SerializeField] private Animation btBack;

    [SerializeField] private GameObject AbTestRibbon;
    [SerializeField] private Text AbTestRibbonText;

    private LuckyShotState State;
    private bool quitting = false;
    /// <summary>
    /// Here -1 means no prize is pending. SetPrizeAchieved sets it, and the next show marks that
    /// slot achieved and resets it to -1.
    /// </summary>
    private int areaToBeAchieved = -1;

    protected override void InvokeShowStart()
    {
        UIManager.Instance.Hide<UIHeader>();
        base.InvokeShowStart();

        // Stays 0 when there is no "golden_shot_0" product. Otherwise its Amount replaces "$" in
        // the ribbon text, so an amount of 5 puts "5" there.
        var luckyShotAmount = 0;
        if(ConfigurationManager.Instance.ProductsDataConfigs.GetProductData("golden_shot_0") != null)
        {
            luckyShotAmount = ConfigurationManager.Instance.ProductsDataConfigs.GetProductData("golden_shot_0").Amount;
        }
        // The ribbon shows only when the manager flags a badge and the player owns no shots.
        AbTestRibbon.SetActive(LuckyShotManager.Instance.LuckyShotButtonHasBadge && PlayerData.Instance.UserProducts.GetLuckyShotsOwned() <= 0);
        AbTestRibbonText.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_x_shots_2").Replace("$", luckyShotAmount + string.Empty);

        quitting = false;

        bool freeShotRestart = State == LuckyShotState.Free && LuckyShotManager.Instance.IsFreeShotAvailable;
        // First-start setup runs whenever the state is Entered or a free shot is available. The
        // freeShotRestart case also needs IsFreeShotAvailable, so it adds no case of its own.
        if(State == LuckyShotState.Entered || freeShotRestart || LuckyShotManager.Instance.IsFreeShotAvailable)
        {
            SetupFirstStart();
        }
        else if (LuckyShotManager.Instance.AvailablePrizes > 0)
        {
            SetupPage();
        }
        else 
        {
            // No prizes are left. The premium page is shown with the end label, and any pending
            // slot is marked first so the finished page shows it.
            FreePage.SetActive(false);
            PremiumPage.SetActive(true);

            if(areaToBeAchieved != -1)
            {
                PremiumPrizes[areaToBeAchieved].SetAchieved();
                SetColor(areaToBeAchieved);
                areaToBeAchieved = -1;
            }

            btPremium.gameObject.SetActive(false);
            EndLabel.gameObject.SetActive(true);
            State = LuckyShotState.Finished;
        }

        // Particles, badge and colours apply only to the premium-side states. The Free state set
        // by SetupFirstStart skips them.
        if(State == LuckyShotState.PremiumPay || State == LuckyShotState.PremiumShot || State == LuckyShotState.Finished)
        {
            Manager<UIParticlesManager>.Instance.PlayAllParticles(ParticleType.LuckyShot);
            UpdateBadge();
            ResetColors();
        }
    }

    /// <summary>
    /// Picks the free page when a free shot exists. Otherwise it shows the premium page, and with
    /// zero prizes it returns as Finished before PayContent and ShotContent are touched.
    /// </summary>
    private void SetupFirstStart()
    {
        EndLabel.gameObject.SetActive(false);

        btPremium.gameObject.SetActive(true);
        btFree.gameObject.SetActive(true);

        if (LuckyShotManager.Instance.IsFreeShotAvailable)
        {
            FreePage.SetActive(true);
            PremiumPage.SetActive(false);
            State = LuckyShotState.Free;
        }
        else
        {
            FreePage.SetActive(false);
            PremiumPage.SetActive(true);

            if(LuckyShotManager.Instance.AvailablePrizes == 0)
            {
                State = LuckyShotState.Finished;
                btPremium.gameObject.SetActive(false);
                EndLabel.gameObject.SetActive(true);

                return;
            }

            if(PlayerData.Instance.UserProducts.GetLuckyShotsOwned() > 0)
            {
                btPremium.interactable = true;
                State = LuckyShotState.PremiumShot;

                PayContent.SetActive(false);
                ShotContent.SetActive(true);
            }
            else
            {
                State = LuckyShotState.PremiumPay;

                PayContent.SetActive(true);
                ShotContent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The Free state here means the free shot has just been played. The free button is hidden, the
    /// pending free slot is marked, and the spin moves to the premium page. The state becomes
    /// premium at once, while the page swap waits for the coroutine.
    /// </summary>
    private void SetupPage()
    {
        if (State == LuckyShotState.Free)
        {
            btFree.gameObject.SetActive(false);

            if (areaToBeAchieved != -1)
            {
                FreePrizes[areaToBeAchieved].SetAchieved();
                areaToBeAchieved = -1;
            }

            StartCoroutine(SpinCoroutine());
            CheckAndSetPremiumState();
        }
        else
        {
            CheckAndSetPremiumState();

            if (areaToBeAchieved != -1)
            {
                PremiumPrizes[areaToBeAchieved].SetAchieved();
                SetColor(areaToBeAchieved);
                areaToBeAchieved = -1;
            }
        }
    }

    private void CheckAndSetPremiumState()
    {
        // Owning at least one shot gives PremiumShot with the shot content. Owning none gives
        // PremiumPay with the pay content.
        State = PlayerData.Instance.UserProducts.GetLuckyShotsOwned() > 0 ? LuckyShotState.PremiumShot : LuckyShotState.PremiumPay;

        if(State == LuckyShotState.PremiumShot)
        {
            PayContent.SetActive(false);
            ShotContent.SetActive(true);
        }
        else 
        {
            PayContent.SetActive(true);
            ShotContent.SetActive(false);
        }

        btPremium.interactable = true;
    }

    /// <summary>
    /// Only areas 1 and 2 change colours, and any other id does nothing. Area 1 gets 3 if area 2 is
    /// already achieved, else 2. Achieving area 2 sets it to 3, and also sets area 1 to 3 when area
    /// 1 is achieved.
    /// </summary>
    private void SetColor(int areaId)
    {
        if (areaId == 1)
        {
            if (PremiumPrizes[2].IsAchieved)
                PremiumPrizes[1].SetColor(3, false);
            else
                PremiumPrizes[1].SetColor(2, false);
        }
        else if (areaId == 2)
        {
            if (PremiumPrizes[1].IsAchieved)
            {
                PremiumPrizes[2].SetColor(3, false);
                PremiumPrizes[1].SetColor(3, false);
            }
            else
            {
                PremiumPrizes[2].SetColor(3, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the same colours from the IsAchieved flags alone, whatever order the areas were won
    /// in. Both achieved sets both to 3, only area 1 sets it to 2, and only area 2 sets it to 3.
    /// PremiumPrizes needs at least three entries.
    /// </summary>
    private void ResetColors()
    {
        if (PremiumPrizes[1].IsAchieved)
        {
            if (PremiumPrizes[2].IsAchieved)
            {
                PremiumPrizes[1].SetColor(3, false);
                PremiumPrizes[2].SetColor(3, false);
            }
            else
                PremiumPrizes[1].SetColor(2, false);
        }
        else
        {
            if (PremiumPrizes[2].IsAchieved)
                PremiumPrizes[2].SetColor(3, false);
        }
    }

    /// <summary>
    /// Blocks UI input across the whole sequence: back-button enter animation, a one-second wait,
    /// then the spin. After the spin ends, the pages swap and input is enabled again.
    /// </summary>
    IEnumerator SpinCoroutine()
    {
        btBack.Play("BackButton@Enter");
        UIManager.InputsEnabled = false; 

        yield return new WaitForSeconds(1);
        SpinAnimation.Play("SpinPanel");

        GameAudioManager.Instance.PlaySound("free_golden_switch", false);
        yield return new WaitUntil(() => !SpinAnimation.IsPlaying("SpinPanel"));
        FreePage.SetActive(false);
        PremiumPage.SetActive(true);
        UIManager.InputsEnabled = true; 
    }

    /// <summary>
    /// The config tag "daily_free", in any letter case, sends prizes to the free slots; any other
    /// tag sends them to the premium slots. wonPrizes is read in step with prizesList, with 1
    /// meaning won. It and IconIDs must be at least as long as prizesList, and so must the target
    /// slot array.
    /// </summary>
    public void SetupPrizes(int prizeId, List<int> wonPrizes)
    {
        LuckyShotConfigHandler.LuckyShotPrizeConfig prizesConfig = ConfigurationManager.Instance.LuckyShotConfigs.GetGoldenShotPrizesConfig(prizeId);
        List<KeyValuePair<string, int>> prizesList = prizesConfig.PrizesList;
        var isDailyPrize = prizesConfig.PrizeTag.ToLower() == "daily_free";

        for (int i = 0; i < prizesList.Count; i++)
        {
            string prizeName = prizesList[i].Key;
            int amount = prizesList[i].Value;
            int IconID = prizesConfig.IconIDs[i];
            bool won = wonPrizes[i] == 1;

            // A numeric name is a box id: ids above 3003 read the timed box config and the rest
            // read the regular box config, and either gives a category. A non-numeric name is a
            // currency, and only "coins", in any letter case, counts as soft currency.
            if (int.TryParse(prizeName, out int result))
            {
                if (result > 3003)
                {
                    TimedBoxConfig timedConfig = ConfigurationManager.Instance.BoxesConfigs.GetTimedBoxConfig(result);

                    SetPrizeBox(isDailyPrize, i, timedConfig.Category, won);
                }
                else
                {
                    BoxConfig config = ConfigurationManager.Instance.BoxesConfigs.GetBoxConfig(result);

                    SetPrizeBox(isDailyPrize, i, config.Category, won);
                }
            }
            else
            {
                SetPrizeCurrency(isDailyPrize, i, prizeName.ToLower() == "coins" ? true : false, amount, IconID, won);
            }
        }

        ResetColors();
    }

    private void SetPrizeCurrency(bool isFree, int areaId, bool isSoftCurrency, int amount, int IconID, bool won)
    {
        // Free slots always show the reward and ignore the won flag. Premium slots that were won
        // are marked achieved instead of showing the reward.
        if (isFree)
        {
            FreePrizes[areaId].SetCurrency(amount, isSoftCurrency, IconID,areaId);
        }
        else
        {
            if(won == true)
            {
                PremiumPrizes[areaId].SetAchieved();
            }
            else
            {
                PremiumPrizes[areaId].SetCurrency(amount, isSoftCurrency, IconID,areaId);
            }
        }
    }

    private void SetPrizeBox(bool isFree, int areaId, BoxCategory category, bool won)
    {
        if (isFree)
        {
            FreePrizes[areaId].SetChest(category,areaId);
        }
        else
        {
            if (won == true)
            {
                PremiumPrizes[areaId].SetAchieved();
            }
            else
            {
                PremiumPrizes[areaId].SetChest(category,areaId);
            }
        }
    }

    /// <summary>
    /// Hidden at zero owned shots. Otherwise the first child's Text shows the count.
    /// </summary>
    private void UpdateBadge()
    {
        if(PlayerData.Instance.UserProducts.GetLuckyShotsOwned() == 0)
        {
            Badge.SetActive(false);
        }
        else
        {
            Badge.SetActive(true);

            Badge.transform.GetChild(0).GetComponent<Text>().text = PlayerData.Instance.UserProducts.GetLuckyShotsOwned().ToString();
        }
    }

    public void Signal_OnBtQuitRelease()
    {
        // Lets the quit run only once per show, since InvokeShowStart clears the flag.
        if (quitting)
            return;

            quitting = true;

            Manager<UIParticlesManager>.Instance.StopAllParticles(ParticleType.LuckyShot, true);
            // Returning to Entered makes the next show start from first-start setup.
            State = LuckyShotState.Entered;
            GameManager.Instance.QuitGame(true, false);

            UIManager.Instance.Hide<UIQuitPopupInGame>();

            LuckyShotManager.Instance.EndGameLuckyShot();
    }

    /// <summary>
    /// Checks in order: a free shot restarts without cost, an owned shot is taken away before the
    /// restart, and otherwise a purchase starts if the product is available. The button stays
    /// disabled until OnPurchaseFail or UpdateContent turns it back on. If none of these apply,
    /// only the particles stop.
    /// </summary>
    public void Signal_OnBtGoldenShotRelease()
    {
        var luckyShotId = GolfInApps.Instance.GetGoldenShotProductId();

        var luckyShotOwned = PlayerData.Instance.UserProducts.GetLuckyShotsOwned();
        var freeShot = LuckyShotManager.Instance.IsFreeShotAvailable;

        Manager<UIParticlesManager>.Instance.StopAllParticles(ParticleType.LuckyShot, true);

        if(freeShot)
        {
            LuckyShotManager.Instance.RestartGoldenShot();
        }
        else if (luckyShotOwned > 0)
        {
            PlayerData.Instance.UserProducts.UpdateLuckyShotOwned(-1);
            LuckyShotManager.Instance.RestartGoldenShot();
        }
        else if(GolfInApps.Instance.IsProductAvailable(luckyShotId))
        {
            GolfInApps.Instance.PurchaseProduct(luckyShotId);
            btPremium.interactable = false;
        }
    }

    public override void OnBackButton()
    {
        State = LuckyShotState.Entered;
        Signal_OnBtQuitRelease();
    }

    public void SetPrizeAchieved(int areaIndex)
    {
        // Stored only. It takes effect on the next InvokeShowStart.
        areaToBeAchieved = areaIndex;
    }

    public void OnPurchaseFail()
    {
        btPremium.interactable = true;
    }

    /// <summary>
    /// Acts only in PremiumPay with no free shot. If shots are owned by then, for example after a
    /// purchase, it spends one at once, restarts the shot and switches to the shot content.
    /// </summary>
    private void UpdateContent()
    {
        if(State == LuckyShotState.PremiumPay && LuckyShotManager.Instance.IsFreeShotAvailable == false)
        {
            btPremium.interactable = true;

            if (PlayerData.Instance.UserProducts.GetLuckyShotsOwned() > 0)
            {
                State = LuckyShotState.PremiumShot;

                PlayerData.Instance.UserProducts.UpdateLuckyShotOwned(-1);
                LuckyShotManager.Instance.RestartGoldenShot();

                PayContent.SetActive(false);
                ShotContent.SetActive(true);

                UpdateBadge();
            }
        }
    }

    void OnEnable()
    {
        // Runs once on enable to catch changes made while disabled, then listens for later ones.
        // OnDisable removes the handler, so a hidden page does not react.
        UpdateContent();
        UserProducts.changeLuckyShotDelegate += UpdateContent;
    }

    private void OnDisable()
    {
        UserProducts.changeLuckyShotDelegate -= UpdateContent;
    }
}
