/*
 * Drives the main menu scene: a static menuState chooses which screen displayActiveScreen and
 * hideActiveScreen show or hide, and button handlers change that state and swap the play-now view
 * for the garage or other controllers. Start reads one-shot forwarding flags, then fills a queue
 * of startup actions such as promotion, review, daily bonus, highlight, mail and level popups.
 * Each time the play-now screen is shown, the first queued action runs; popup buttons call
 * executeNextStartupAction to move on to the next. playNowAnimationEnumerator doubles as a busy
 * flag, so a logo animation still running ignores the play, missions and garage-back buttons.
 * Events from the data, store and Garnodor managers are subscribed only while the object is
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    #region variables
    /// <summary>
    /// Static, so the value outlives this component and is read by Update and the button handlers;
    /// Awake resets it each time the scene loads.
    /// </summary>
    public static MenuState menuState = MenuState.PLAYNOWSCREEN;
    public GarageCameraController garageCameraController;
    public GameObject containerGO;
    public Camera menuCamera;
    /// <summary>
    /// Filled lazily by the instance getter; it is not assigned anywhere else here.
    /// </summary>
    private static MenuController _instance;
    public GameObject freeCarIconGO, dailyBonusIconGO, starterPackIconGO, watchAndEarnIconGO, logoGO;
    public CanvasGroup logoGroup;
    public RectTransform logoRect;
    public GameObject freeTicketGO;
    public GameObject questsIconGO, missionsIconGO;
    public GameObject gameOfferIconGO;
    public RawImage gameOfferImageGO;
    public Text gameOfferCoinsLabel;
    public GameObject rateIconGO;
    public GameObject rateIconCoinsGO;
    public Text rateIconCoinsLabel;
    public GameObject plusOneIconGO;
    public GameObject plusOneIconCoinsGO;
    public Text plusOneIconCoinsLabel;
    public GameObject likeIconGO;
    public GameObject likeIconCoinsGO;
    public Text likeIconCoinsLabel;
    public ParticleSystem ticketParticles;
    public GameObject freeCoinsForMultiplayerGO;
    public Text freeCoinsForMultiplayerLabel;
    public GameObject missionsNotificationCount;
    /// <summary>
    /// Non-null while a logo slide coroutine is running; the coroutine sets it back to null when it
    /// finishes.
    /// </summary>
    private IEnumerator playNowAnimationEnumerator;

    /// <summary>
    /// Remembers what to open once a sign-in started by a button succeeds; authenticationSucceeded
    /// reads it and then resets it to NONE.
    /// </summary>
    private TaskAfterSignIn taskAfterSignIn;

    /// <summary>
    /// Static, so the review popup is offered at most once while the app runs, even if the menu
    /// scene loads again.
    /// </summary>
    private static bool didAskForReview = false;

    public delegate void  StartupActions();
    /// <summary>
    /// A first-in, first-out queue: executeNextStartupAction invokes index 0 and then removes it,
    /// one entry per call.
    /// </summary>
    private List<StartupActions> startupActions = new List<StartupActions>();

    public Image dailyBonusIcon, starterPackIcon, questsIcon, freeCarIcon;
    public GarageController garageController;
    #endregion
    #region singleton

    public static MenuController instance
    {
        get
        {
            // Unity's overloaded == also reports a destroyed component as null, so a reference
            // left from an earlier scene is replaced by a fresh search.
            if (_instance == null)
            {
                _instance = FindObjectOfType<MenuController>();
            }
            return _instance;
        }
    }

    #endregion
    #region state controller

    /// <summary>
    /// Hides only the screen that matches the current menuState and leaves menuState unchanged, so
    /// the caller sets the next state and calls displayActiveScreen.
    /// </summary>
    public void hideActiveScreen()
    {

        switch (MenuController.menuState)
        {
            case MenuState.PLAYNOWSCREEN:
                containerGO.SetActive(false);
                logoGO.SetActive(false);
                dailyBonusIconGO.SetActive(false);
                starterPackIconGO.SetActive(false);
                ShowWatchAndEarn(false);
                break;
            case MenuState.CARSELECT:
                garageController.hide();
                break;
            case MenuState.LEVELSELECT:
                  LevelMenuController.instance.hide();
                break;
            case MenuState.MODESELECT:
                  ModeSelectController.instance.hide();
                break;
            case MenuState.ROOMSELECT:
                MultiPlayerRoomsController.Hide();
                break;
            case MenuState.MATCHING:
                MultiPlayerMatchingController.hide();
                break;

        }

    }
    /// <summary>
    /// The free-coins badge needs all four conditions: multiplayer enabled, the offer not yet
    /// taken, at least multiplayerCarLimit purchased cars, and a positive reward. For example, with
    /// a limit of 3, two cars owned and a reward of 2500, the badge stays hidden.
    /// </summary>
    public void displayMultiplayerOffer()
    {
        if (ApplicationController.instance.syncedData.multiplayerEnabled && !DataController.instance.offerMultiplayerCompleted &&
            DataController.instance.getPurchasedCarCount() >= ApplicationController.instance.syncedData.multiplayerCarLimit &&
            ApplicationController.instance.syncedData.freeCoinsForMultiplayer > 0)
        {
            freeCoinsForMultiplayerGO.SetActive(true);
            // "N0" formats with group separators and no decimals, so 2500 shows as "+2,500" in a
            // culture that groups with commas.
            freeCoinsForMultiplayerLabel.text = "+" + ApplicationController.instance.syncedData.freeCoinsForMultiplayer.ToString("N0");
        }
        else
        {
            freeCoinsForMultiplayerGO.SetActive(false);
        }
    }

    /// <summary>
    /// Counterpart of hideActiveScreen. For the play-now screen it also refreshes the offer,
    /// multiplayer, starter-pack and ticket badges, hides the garage through showMainMenuUI, and
    /// advances the startup-action queue, so each return to this screen can show the next queued
    /// popup.
    /// </summary>
    public void displayActiveScreen()
    {

        switch (MenuController.menuState)
        {
            case MenuState.PLAYNOWSCREEN:
                displayNextOfferIcon();
                containerGO.SetActive(true);
                logoGO.SetActive(true);
                displayMultiplayerOffer();
                dailyBonusIconGO.SetActive(true);
                ShowWatchAndEarn(true);
                displayStarterPackIcon();
                showMainMenuUI();
                executeNextStartupAction();
                displayFreeTicketBadge();
                break;
            case MenuState.CARSELECT:
                garageController.display();
                break;
            case MenuState.LEVELSELECT:
                  LevelMenuController.instance.display();
                break;
            case MenuState.MODESELECT:
                ModeSelectController.instance.display();
                break;
            case MenuState.ROOMSELECT:
                MultiPlayerRoomsController.instance.Display();
                break;
            case MenuState.MATCHING:
                MultiPlayerMatchingController.instance.Display();
                break;

        }


    }

    public void displayStarterPackIcon()
    {
        if(ApplicationController.instance.syncedData.starterPack == null)
        {
            starterPackIconGO.SetActive(false);
            return;
        }

        // Seconds since the Unix epoch, cast to int to match installTimeStamp.
        int currentTimeStamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        int installTimeStamp = DataController.instance.installTimeStamp;

        // Shows the icon while time remains in the starter-pack window. For example, installed at
        // 1000 with a duration of 86400 and now at 50000: 1000 + 86400 - 50000 = 37400 > 0, so the
        // icon is shown.
        if(installTimeStamp + ApplicationController.instance.syncedData.starterPack.duration - currentTimeStamp > 0)
        {
            starterPackIconGO.SetActive(true);
        }
        else
        {
            starterPackIconGO.SetActive(false);
        }

    }

    /// <summary>
    /// Static entry point; runs the coroutine on the scene's instance because a static method
    /// cannot start one itself.
    /// </summary>
    public static void playTicketParticles(int count)
    {
        instance.StartCoroutine(instance.playTicketParticlesCoroutine(count));
    }

    public IEnumerator playTicketParticlesCoroutine(int count)
    {
        // Emits one particle every 0.3 seconds, so a count of 5 takes about 1.5 seconds.
        for (int i = 0; i < count; i++)
        {
            ticketParticles.Emit(1);
            yield return new WaitForSeconds(0.3f);
        }
    }
    #endregion
    #region event handlers
    /// <summary>
    /// Each handler added here is removed in OnDisable, so a disabled or destroyed menu is not
    /// called back.
    /// </summary>
    void OnEnable()
    {
        DataController.ticketsChanged += displayFreeTicketBadge;
        StoreController.offersChanged += offersChanged;
        GarnodorManager.authenticationSucceededEvent += authenticationSucceeded;
        GarnodorManager.mediationRewardedCompleteEvent += mediationRewardedComplete;
        GarnodorManager.mediationRewardedClosedEvent += mediationRewardedClosed;
        GarnodorManager.mediationRewardedLoadedEvent += mediationRewardedLoaded;
    }
    void OnDisable()
    {
        DataController.ticketsChanged -= displayFreeTicketBadge;
        StoreController.offersChanged -= offersChanged;
        GarnodorManager.authenticationSucceededEvent -= authenticationSucceeded;
        GarnodorManager.mediationRewardedCompleteEvent -= mediationRewardedComplete;
        GarnodorManager.mediationRewardedClosedEvent -= mediationRewardedClosed;
        GarnodorManager.mediationRewardedLoadedEvent -= mediationRewardedLoaded;
    }
    private void offersChanged()
    {
        displayNextOfferIcon();
    }
    /// <summary>
    /// Runs the action saved before SignIn was called. It is cleared after every successful
    /// sign-in, so a later sign-in does not reopen the same view.
    /// </summary>
    private void authenticationSucceeded(string userId)
    {
        switch (taskAfterSignIn)
        {

            case TaskAfterSignIn.DISPLAYACHIEVEMENTS:
                GarnodorTools.PGS.ShowAchievements();
                break;
            case TaskAfterSignIn.DISPLAYLEADERBOARDS:
                GarnodorTools.PGS.ShowLeaderboards();
                break;
            case TaskAfterSignIn.DISPLAYQUEST:
                GarnodorTools.PGS.ShowQuestList();
                break;
            case TaskAfterSignIn.MULTIPLAYER:
                buttonPlaynowClicked(true);
                break;

        }
        taskAfterSignIn = TaskAfterSignIn.NONE;
    }

    /// <summary>
    /// Records when the reward was earned and grants a fixed 500 coins, then starts loading an
    /// interstitial.
    /// </summary>
    private void mediationRewardedComplete(string reward)
    {
        DataController.instance.lastWatchAndEarnTime = Utilities.currentTimestamp;
        DataController.instance.addCoins(500, DataController.CoinTransactionType.REWARDEDAD);
        MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
        SharedMenusController.playCoinParticles();
        ApplicationController.cacheInterstitial();
        Debug.Log("mediationRewardedComplete");
    }

    private void mediationRewardedClosed()
    {
        ApplicationController.cacheInterstitial();
        Debug.Log("mediationRewardedClosed");
    }

    /// <summary>
    /// Called when a rewarded ad finishes loading, so the watch-and-earn icon can appear after
    /// ShowWatchAndEarn found no ad ready and requested one.
    /// </summary>
    private void mediationRewardedLoaded()
    {
        ShowWatchAndEarn(true);
        Debug.Log("mediationRewardedLoaded");
    }
    #endregion
    #region awake&start
    void Awake()
    {
        // Awake runs before Start, so the state is set before Start or any button reads it.
        menuState = MenuState.PLAYNOWSCREEN;
    }
    private void Start()
    {
        //Initialize
        MenuSoundController.startMenuMusic();
        // Sets the missions badge from the count of unclaimed rewards.
        UpdateMissionsNotificationsCount(MissionsController.instance.GetUncollectedRewardsCount());

        //Check Store Forwarding
        if (ApplicationController.shouldForwardToStore)
        {
            MenuController.menuState = MenuState.PLAYNOWSCREEN;
            // The store branch shows the store over the menu without calling displayActiveScreen
            // and without queuing startup actions.
            StoreController.instance.display();
        }
        else if (ApplicationController.shouldForwardToRooms && MultiplayerConnection.isConnected)
        {
            // Only taken while the multiplayer connection is open; otherwise the normal flow below
            // runs.
            forwardToRooms();
            displayActiveScreen();
        }
        else
        {

            //Normal Flow
            MenuController.menuState = MenuState.PLAYNOWSCREEN;

            if (PromotionController.hasPromotion)
            {
                // Queue order sets popup order: promotion, then review, daily bonus and a feature
                // highlight, then mail; level-unlock is added last, after displayActiveScreen.
                startupActions.Add(new StartupActions(PromotionController.display));
            }

            checkIfReviewShouldBeAsked();
            checkIfDailyBonusShouldBeDisplayed();

            // Highlights are skipped on the first launch.
            if (DataController.instance.launchCount > 1)
            {
                checkHighlights();
            }

            displayMailPopup();
            // The queue starts here, but executeNextStartupAction waits three frames first, so the
            // level-unlock action added later in Start is queued by the time the first entry runs.
            displayActiveScreen();
        }

        // Both forwarding flags are cleared whichever branch ran, so each forward happens once.
        ApplicationController.shouldForwardToRooms = false;
        ApplicationController.shouldForwardToStore = false;
        GarnodorTools.Analytics.LogScreen("Main Menu");

        checkNewVersion();
        if(DataController.instance.versionCode == 1)
        {
            displayLevelUnlockedPopup();
        }
    }

    public void UpdateMissionsNotificationsCount(int count)
    {
        if (count > 0)
        {
            missionsNotificationCount.SetActive(true);
            // Writes the number into the Text on the child named "count".
            missionsNotificationCount.transform.FindChild("count").GetComponent<Text>().text = "" + count;
        }
        else
        {
            missionsNotificationCount.SetActive(false);
        }
    }

    private void displayMailPopup()
    {
        FreeOffer mailOffer = StoreController.instance.getOfferWithType(FreeOfferType.MAIL);
        // The mail invite needs a MAIL offer, the offer still available, more than
        // emailBatchInterval seconds since it last showed, a non-zero user_id and a non-empty
        // pass.
        if (mailOffer != null && DataController.instance.offerMailAvailable && DataController.instance.batchEmailLastDisplay < Utilities.currentTimestamp - ApplicationController.instance.syncedData.emailBatchInterval
            && DataController.instance.user_id != 0 && DataController.instance.pass != string.Empty)
        {
            // The popup is deferred into the startup queue; the display time is saved only when
            // the popup actually shows.
            startupActions.Add(new StartupActions(() =>
            {
                DataController.instance.batchEmailLastDisplay = Utilities.currentTimestamp;
                PopupController.display(I2.Loc.ScriptLocalization.earncoins, string.Format(I2.Loc.ScriptLocalization.earncoinswithinvite, mailOffer.offerData.coins.ToString("N0")));
                // "No" advances to the next startup action; "yes" hands off to the email batch
                // sender.
                PopupController.addButton(I2.Loc.ScriptLocalization.no, executeNextStartupAction, PopupButtonColor.GRAY);
                PopupController.addButton(I2.Loc.ScriptLocalization.yes, () =>
                {
                    GarnodorTools.Analytics.LogEvent("INVITE", "Clicked", "Email from Popup");
                    BatchEmailSender.sendEmailBatch(this);
                }, PopupButtonColor.YELLOW);
            }));
        }
    }

    private void displayLevelUnlockedPopup()
    {
        bool unlocked = false;
        // Checks the thresholds 5, 10, ... 40. For example, at playerLevel 12, the thresholds 5
        // and 10 pass the range test; each one not yet marked is marked unlocked, and one popup is
        // queued for all of them.
        for(int i=5; i<=40;i = i + 5)
        {
            if(DataController.instance.playerLevel >= i && DataController.instance.playerLevel <= i + 5 && !DataController.instance.getLevelUnlocked(i))
            {
                unlocked = true;
                DataController.instance.setLevelUnlocked(i, true);
            }
        }

        if (unlocked)
        {
            startupActions.Add(new StartupActions(() =>
            {
                PopupController.display(I2.Loc.ScriptLocalization.unlocked, I2.Loc.ScriptLocalization.levelunlock);
                PopupController.addButton(I2.Loc.ScriptLocalization.ok, () => { }, PopupButtonColor.YELLOW);
            }));
        }
    }

    private void checkNewVersion()
    {
        // Shown at most once per hour: 3600 seconds must pass since lastVersionRemindTime. This
        // popup opens at once and is not queued.
        if (ApplicationController.instance.syncedData.newVersion && DataController.instance.lastVersionRemindTime < Utilities.currentTimestamp - 3600)
        {
            DataController.instance.lastVersionRemindTime = Utilities.currentTimestamp;
            PopupController.display(I2.Loc.ScriptLocalization.newversiontitle, I2.Loc.ScriptLocalization.newversiondescription);
            PopupController.addButton(I2.Loc.ScriptLocalization.cancel, null, PopupButtonColor.GRAY);
            PopupController.addButton(I2.Loc.ScriptLocalization.ok, () => { Application.OpenURL("market://details?id=com.example.racinggame"); }, PopupButtonColor.YELLOW);
        }
    }

    /// <summary>
    /// Static, so popup buttons and other controllers can advance the queue without a reference to
    /// this object.
    /// </summary>
    public static void executeNextStartupAction()
    {
        instance.StartCoroutine(instance.executeNextStartupActionIEnumerator());
    }

    private IEnumerator executeNextStartupActionIEnumerator()
    {
        // Three end-of-frame waits let the previous popup close and any actions added during the
        // same frame get queued first.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (startupActions.Count > 0)
        {
            // Invoke comes before RemoveAt. An action that calls executeNextStartupAction only
            // starts a new coroutine, which waits frames, so this entry is already removed when
            // that call reads the list.
            startupActions[0].Invoke();
            startupActions.RemoveAt(0);
        }
    }

    public bool checkIfDailyBonusShouldBeDisplayed()
    {
        if (DailyBonusController.canClaimBonus)
        {
            startupActions.Add(new StartupActions(DailyBonusController.display));
            return true;
        }
        return false;
    }

    public bool checkIfReviewShouldBeAsked()
    {
        int currentLaunchCount = DataController.instance.launchCount;
        // For example, launchCount 7 is found at index 1 and queues the popup, while 8 is not
        // found (-1) and does not.
        var askForReviewLaunches = new List<int> { 3, 7, 10, 15, 20, 30, 40, 50 };

        if (!didAskForReview && askForReviewLaunches.IndexOf(currentLaunchCount) >= 0 && !DataController.instance.offerRateCompleted)
        {
            startupActions.Add(new StartupActions(askForReview));
            return true;
        }
        return false;
    }

    private void askForReview()
    {
        // Set when the popup is shown, not when it is queued.
        didAskForReview = true;
        PopupController.display(I2.Loc.ScriptLocalization.askforreviewtitle, I2.Loc.ScriptLocalization.askforreview);
        // Both buttons advance the queue; "yes" also marks rating done, so later launches skip
        // this popup.
        PopupController.addButton(I2.Loc.ScriptLocalization.no, () => { executeNextStartupAction(); }, PopupButtonColor.GRAY);
        PopupController.addButton(I2.Loc.ScriptLocalization.yes, () =>
        {
            DataController.instance.offerRateCompleted = true;
            executeNextStartupAction();
            Application.OpenURL("market://details?id=com.example.racinggame");

        }, PopupButtonColor.YELLOW);
    }

    /// <summary>
    /// Queues at most one highlight per launch, in priority order. Daily bonus needs tickets and
    /// 1209600 seconds (14 days) since it was last used; quests need 864000 seconds (10 days); the
    /// passcode needs fewer than 3 codes and 2592000 seconds (30 days).
    /// </summary>
    private void checkHighlights()
    {
        if (DataController.instance.tickets > 0 && DataController.instance.featureUsageDailyBonus < Utilities.currentTimestamp - 1209600)
        {
            startupActions.Add(new StartupActions(() =>
            {
                // The usage time is updated when the highlight runs, which restarts that feature's
                // waiting period.
                DataController.instance.featureUsageDailyBonus = Utilities.currentTimestamp;
                HighlightController.show(dailyBonusIcon, 50, I2.Loc.ScriptLocalization.bonus_game, I2.Loc.ScriptLocalization.featureDailyBonusDescription);
            }));
        }
        else if (DataController.instance.featureUsageQuests < Utilities.currentTimestamp - 864000)
        {
            startupActions.Add(new StartupActions(() =>
            {
                DataController.instance.featureUsageQuests = Utilities.currentTimestamp;
                HighlightController.show(questsIcon, 50, I2.Loc.ScriptLocalization.featureQuestsTitle, I2.Loc.ScriptLocalization.featureQuestsDescription);
            }));
        }
        else if (DataController.instance.codes < 3 && DataController.instance.featureUsagePasscode < Utilities.currentTimestamp - 2592000)
        {
            startupActions.Add(new StartupActions(() =>
            {
                DataController.instance.featureUsagePasscode = Utilities.currentTimestamp;
                HighlightController.show(freeCarIcon, 50, I2.Loc.ScriptLocalization.freecar, I2.Loc.ScriptLocalization.featurePassCodeDescription);
            }));
        }
    }
    /// <summary>
    /// Also subscribed to ticketsChanged, so the badge follows the ticket count while the menu is
    /// enabled.
    /// </summary>
    private void displayFreeTicketBadge()
    {
        if (DataController.instance.tickets > 0)
        {
            freeTicketGO.SetActive(true);
        }
        else
        {
            freeTicketGO.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every offer icon, then shows at most one, in priority order: an APP offer, then rating
    /// if not done, then like if not done.
    /// </summary>
    public void displayNextOfferIcon()
    {
        likeIconGO.SetActive(false);
        plusOneIconGO.SetActive(false);
        rateIconGO.SetActive(false);
        gameOfferIconGO.SetActive(false);

        FreeOffer rateOffer = StoreController.instance.getOfferWithType(FreeOfferType.RATE);
        FreeOffer plusOneOffer = StoreController.instance.getOfferWithType(FreeOfferType.PLUSONE);
        FreeOffer fbLikeOffer = StoreController.instance.getOfferWithType(FreeOfferType.FBLIKE);
        FreeOffer appOffer = StoreController.instance.getOfferWithType(FreeOfferType.APP);

        if (appOffer != null)
        {
            // The icon loads asynchronously, so the callback checks that the image and the
            // RawImage still exist before assigning.
            Utilities.loadImageWithCache(appOffer.offerData.appIcon, this, (iconTexture) =>
            {
                if (iconTexture != null && gameOfferImageGO != null)
                {
                    gameOfferImageGO.texture = iconTexture;
                }
            });
            gameOfferCoinsLabel.text = appOffer.offerData.coins.ToString("N0");
            gameOfferIconGO.SetActive(true);
        }
        else if (!DataController.instance.offerRateCompleted)
        {
            // The rate icon shows even without a RATE offer; only its coin badge depends on the
            // offer.
            if (rateOffer != null)
            {
                rateIconCoinsGO.SetActive(true);
                rateIconCoinsLabel.text = rateOffer.offerData.coins.ToString("N0");
            }
            else
            {
                rateIconCoinsGO.SetActive(false);
            }
            rateIconGO.SetActive(true);
        }
        else if (!DataController.instance.offerFacebookCompleted)
        {
            if (fbLikeOffer != null)
            {
                likeIconCoinsGO.SetActive(true);
                likeIconCoinsLabel.text = fbLikeOffer.offerData.coins.ToString("N0");
            }
            else
            {
                likeIconCoinsGO.SetActive(false);
            }
            likeIconGO.SetActive(true);
        }
    }
    #endregion
    #region Update
    void Update()
    {
        // Escape closes the first open overlay in this fixed priority order; only when none is
        // open does it act on menuState as a back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            if (PopupController.isOpen)
            {
                PopupController.hide();
            }
            else if (PromotionController.isOpen)
            {
                PromotionController.instance.hide();
            }
            else if (TicketStoreController.isOpen)
            {
                TicketStoreController.instance.hide();
            }
            else if (ExitController.isOpen)
            {
                ExitController.instance.hide();
            }
            else if (SettingsController.isOpen)
            {
                SettingsController.instance.hide();
            }
            else if (MissionsUIController.isOpen)
            {
                MissionsUIController.instance.hide();
            }
            else if (InviteController.isOpen)
            {
                InviteController.instance.hide();
            }
            else if (StarterPackController.isOpen)
            {
                StarterPackController.instance.hide();
            }
            else if (DailyBonusController.isOpen)
            {
                DailyBonusController.instance.hide();
            }
            else if (StoreController.isOpen)
            {
                StoreController.instance.hide(false);
            }
            else if (HighlightController.isOpen)
            {
                HighlightController.instance.hide();

            }
            else if (MiniGameController.isOpen)
            {
                MiniGameController.instance.buttonBackClicked();

            }
            else if (MenuController.menuState == MenuState.ROOMSELECT)
            {
                MultiPlayerRoomsController.instance.ButtonBackClicked();

            }
            else if (MenuController.menuState == MenuState.MATCHING)
            {
                MultiPlayerMatchingController.instance.ButtonBackClicked();

            }
            else if (MenuController.menuState == MenuState.CARSELECT)
            {
                // In the garage, an open share view is closed before leaving the garage.
                if (ShareController.isOpen)
                {
                    ShareController.instance.buttonPictureCloseClicked();
                }
                else
                {
                    buttonGarageBackClicked();
                }
            }
            else if (MenuController.menuState == MenuState.PLAYNOWSCREEN)
            {
                // On the root screen, Escape opens the exit dialog.
                ExitController.display();

            }
            else if (MenuController.menuState == MenuState.LEVELSELECT)
            {
                  LevelMenuController.instance.buttonBackClicked();

            }
            else if (MenuController.menuState == MenuState.MODESELECT)
            {
                ModeSelectController.instance.buttonBackClicked();
            }

        }
    }
    #endregion
    #region MenuButtons
    public void buttonSettingsClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        SettingsController.display();
    }
    public void buttonFreeCarClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        InviteController.display();
    }

    public void buttonDailyBonusClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        DailyBonusController.display();
    }
    public void buttonStarterPackClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        StarterPackController.display();
    }
    public void buttonWatchAndEarnClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // The icon is hidden before the ad opens, so it cannot be tapped twice; it returns through
        // ShowWatchAndEarn(true) or mediationRewardedLoaded.
        ShowWatchAndEarn(false);
        GarnodorTools.Mediation.DisplayRewarded();
    }

    public void buttonMissionsClicked()
    {
        // As in buttonPlaynowClicked, a logo animation still running ignores the click.
        if (playNowAnimationEnumerator != null)
        {
            return;
        }

        // Follows the same path as single-player play, but sets the MISSIONS game type.
        ApplicationController.gameType = GameType.MISSIONS;
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        garageCameraController.setCameraType(CameraType.GARAGE);
        showGarageUI();
        // At quality level 0 the logo is hidden at once, and playNowAnimationEnumerator stays
        // null, so nothing blocks the next click.
        if (DataController.instance.qualityLevel > 0)
        {
            playNowAnimationEnumerator = playNowAnimation();
            StartCoroutine(playNowAnimationEnumerator);
        }
        else
        {
            logoGO.SetActive(false);
        }
        dailyBonusIconGO.SetActive(false);
        starterPackIconGO.SetActive(false);
        ShowWatchAndEarn(false);

        GarnodorTools.Analytics.LogEvent("Button", "Clicked", "Missions");
    }

    public void buttonPlaynowClicked(bool isMultiPlayer)
    {
        if (playNowAnimationEnumerator != null)
        {
            return;
        }

        // Each multiplayer check shows a popup and returns before any state changes. For example,
        // with multiplayerCarLimit 3 and two purchased cars, 3 > 2, so the car-limit message shows
        // with "%1" replaced by "3".
        if (isMultiPlayer)
        {
            if (!ApplicationController.instance.syncedData.multiplayerEnabled)
            {
                PopupController.display(I2.Loc.ScriptLocalization.warning, I2.Loc.ScriptLocalization.multiplayermaintenance);
                PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                return;
            }

            if (!GarnodorTools.Tools.isConnected)
            {
                PopupController.display(I2.Loc.ScriptLocalization.error, I2.Loc.ScriptLocalization.checkconnection);
                PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                return;
            }

            if (ApplicationController.instance.syncedData.multiplayerCarLimit > DataController.instance.getPurchasedCarCount())
            {
                PopupController.display(I2.Loc.ScriptLocalization.warning, I2.Loc.ScriptLocalization.multiplayercarlimit.Replace("%1", ApplicationController.instance.syncedData.multiplayerCarLimit.ToString()));
                PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                return;
            }

            // The free coins are granted only on the first multiplayer entry; setting the flag and
            // calling displayMultiplayerOffer then hides the badge.
            if (!DataController.instance.offerMultiplayerCompleted)
            {
                DataController.instance.addCoins(ApplicationController.instance.syncedData.freeCoinsForMultiplayer, DataController.CoinTransactionType.FREEOFFER);
            }
            DataController.instance.offerMultiplayerCompleted = true;
            displayMultiplayerOffer();
        }

        ApplicationController.gameType = isMultiPlayer ? GameType.MULTIPLAYER : GameType.RACE;

        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        garageCameraController.setCameraType(CameraType.GARAGE);
        showGarageUI();

        if (DataController.instance.qualityLevel > 0)
        {
            playNowAnimationEnumerator = playNowAnimation();
            StartCoroutine(playNowAnimationEnumerator);
        }
        else
        {
            logoGO.SetActive(false);
        }
        dailyBonusIconGO.SetActive(false);
        starterPackIconGO.SetActive(false);
        ShowWatchAndEarn(false);

        GarnodorTools.Analytics.LogEvent("Button", "Clicked", isMultiPlayer ? "Multiplayer" : "Singleplayer");

    }

    /// <summary>
    /// Sets up the scene as it would look after the play-now animation: the logo is moved to the
    /// right and made transparent so garageBackAnimation can fade it back in, and menuState becomes
    /// ROOMSELECT.
    /// </summary>
    public void forwardToRooms()
    {
        garageCameraController.setCameraType(CameraType.GARAGE);
        containerGO.SetActive(false);
        if (DataController.instance.qualityLevel > 0)
        {
            logoRect.anchoredPosition = new Vector2(200, 80);
            logoGroup.alpha = 0;
        }
        logoGO.SetActive(false);
        dailyBonusIconGO.SetActive(false);
        starterPackIconGO.SetActive(false);
        ShowWatchAndEarn(false);
        MenuController.menuState = MenuState.ROOMSELECT;
    }

    /// <summary>
    /// Slides the logo from x 0 to 200 and fades it out over 0.3 seconds. For example, at 0.15
    /// seconds SmoothStep gives x 100 and alpha 0.5; y stays at 176.
    /// </summary>
    private IEnumerator playNowAnimation()
    {
        float startTime = Time.time;
        float duration = 0.3f;
        float endTime = startTime + duration;
        float startX = 0;
        float endX = 200;
        float startAlpha = 1;
        float endAlpha = 0;

        while (Time.time < endTime)
        {
            logoRect.anchoredPosition = new Vector2(Mathf.SmoothStep(startX, endX, (Time.time - startTime) / duration), 176);
            logoGroup.alpha = Mathf.SmoothStep(startAlpha, endAlpha, (Time.time - startTime) / duration);
            yield return new WaitForEndOfFrame();
        }

        // The last frame may stop short of x 200 or alpha 0; deactivating the logo hides it
        // anyway.
        logoGO.SetActive(false);
        // Clearing the field lets the blocked buttons work again.
        playNowAnimationEnumerator = null;
    }

    /// <summary>
    /// Shows the chosen model, then enters the garage through the single-player play path.
    /// </summary>
    public void displaySelectedCarModelInGarage(string model)
    {
        GarageController.instance.displayCarModel(model);
        buttonPlaynowClicked(false);
    }

    public void buttonGarageBackClicked()
    {
        // Leaving the garage is refused while its keyboard is open or a logo animation is running.
        if (GarageController.keyboard != null)
        {
            return;
        }

        if (playNowAnimationEnumerator != null)
        {
            return;
        }

        garageController.buttonCancelClicked();

        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        garageCameraController.setCameraType(CameraType.PLAYNOW);
        MenuController.menuState = MenuState.PLAYNOWSCREEN;
        // Going through displayActiveScreen restores the play-now badges, hides the garage and
        // advances the startup queue.
        displayActiveScreen();
        if (DataController.instance.qualityLevel > 0)
        {
            playNowAnimationEnumerator = garageBackAnimation();
            StartCoroutine(playNowAnimationEnumerator);
        }
    }

    /// <summary>
    /// Reverses playNowAnimation after a 0.25 second delay: the logo moves from x 200 back to 0 and
    /// fades in. logoGO is activated by displayActiveScreen before this starts.
    /// </summary>
    private IEnumerator garageBackAnimation()
    {
        yield return new WaitForSeconds(0.25f);
        float startTime = Time.time;
        float duration = 0.3f;
        float endTime = startTime + duration;
        float startX = 200;
        float endX = 0;
        float startAlpha = 0;
        float endAlpha = 1;

        while (Time.time < endTime)
        {
            logoRect.anchoredPosition = new Vector2(Mathf.SmoothStep(startX, endX, (Time.time - startTime) / duration), 176);
            logoGroup.alpha = Mathf.SmoothStep(startAlpha, endAlpha, (Time.time - startTime) / duration);
            yield return new WaitForEndOfFrame();
        }
        playNowAnimationEnumerator = null;
    }
    public void buttonHighScoresClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (GarnodorTools.PGS.IsSignedIn)
        {
            GarnodorTools.PGS.ShowLeaderboards();
        }
        else
        {
            // The request is saved before SignIn so authenticationSucceeded can open leaderboards
            // once sign-in succeeds.
            taskAfterSignIn = TaskAfterSignIn.DISPLAYLEADERBOARDS;
            GarnodorTools.PGS.SignIn();
        }
    }
    public void buttonAchievementsClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (GarnodorTools.PGS.IsSignedIn)
        {
            GarnodorTools.PGS.ShowAchievements();
        }
        else
        {
            taskAfterSignIn = TaskAfterSignIn.DISPLAYACHIEVEMENTS;
            GarnodorTools.PGS.SignIn();
        }
    }

    public void buttonQuestsClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // Counts as using quests even before sign-in completes, which resets the quests highlight
        // timer in checkHighlights.
        DataController.instance.featureUsageQuests = Utilities.currentTimestamp;
        if (GarnodorTools.PGS.IsSignedIn)
        {
            GarnodorTools.PGS.ShowQuestList();
        }
        else
        {
            taskAfterSignIn = TaskAfterSignIn.DISPLAYQUEST;
            GarnodorTools.PGS.SignIn();
        }
    }

    public void buttonBonusGameClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // Hides the current screen but leaves menuState unchanged.
        hideActiveScreen();
        MiniGameController.instance.display();
    }

    /// <summary>
    /// With a RATE offer the store handles the click; without one, the store page opens and rating
    /// is marked done, so displayNextOfferIcon stops showing the rate icon.
    /// </summary>
    public void buttonRateUsClicked()
    {
        FreeOffer rateOffer = StoreController.instance.getOfferWithType(FreeOfferType.RATE);
        if (rateOffer != null)
        {
            StoreController.instance.buttonOfferClicked(rateOffer);
        }
        else
        {
            Application.OpenURL("market://details?id=com.example.racinggame");
            DataController.instance.offerRateCompleted = true;
        }
    }
    public void buttonGameOfferClicked()
    {
        FreeOffer gameOffer = StoreController.instance.getOfferWithType(FreeOfferType.APP);
        if (gameOffer != null)
        {
            StoreController.instance.buttonOfferClicked(gameOffer);
            // The icons are refreshed at once, so the next offer in priority order can replace the
            // one just used.
            displayNextOfferIcon();
        }
    }
    public void buttonPlusOneClicked()
    {
        FreeOffer plusOneOffer = StoreController.instance.getOfferWithType(FreeOfferType.PLUSONE);
        if (plusOneOffer != null)
        {
            StoreController.instance.buttonOfferClicked(plusOneOffer);
        }
        else
        {
            // With no PLUSONE offer, the loading overlay shows and the store's coroutine, run on
            // this object, hides it again.
            LoadingController.display();
            StartCoroutine(StoreController.instance.hideLoadingController());
            displayNextOfferIcon();
        }
    }
    public void buttonLikeClicked()
    {
        FreeOffer fbLikeOffer = StoreController.instance.getOfferWithType(FreeOfferType.FBLIKE);
        if (fbLikeOffer != null)
        {
            StoreController.instance.buttonOfferClicked(fbLikeOffer);
        }
        else
        {
            // Marking like as done makes displayNextOfferIcon skip the like icon from then on.
            DataController.instance.offerFacebookCompleted = true;
            StoreController.instance.displayFacebookPage();
        }
    }
    #endregion
    #region show other UIs

    /// <summary>
    /// Swaps the play-now container for the garage; menuState is not changed here.
    /// </summary>
    void showGarageUI()
    {
        containerGO.SetActive(false);
        garageController.display();
    }

    void showMainMenuUI()
    {
        containerGO.SetActive(true);
        garageController.hide();
        SharedMenusController.instance.signInActive = true;
        SharedMenusController.instance.levelActive = true;
    }

    /// <summary>
    /// Showing needs a ready rewarded ad; if none is ready, one is requested and the icon's current
    /// state is left as it is until mediationRewardedLoaded calls this again.
    /// </summary>
    private void ShowWatchAndEarn(bool enabled)
    {
        if (enabled)
        {
            if (GarnodorTools.Mediation.IsRewardedReady())
            {
                watchAndEarnIconGO.SetActive(true);
            }
            else
            {
                GarnodorTools.Mediation.RequestRewarded();
            }
        }
        else
        {
            watchAndEarnIconGO.SetActive(false);
        }
        Debug.Log("ShowWatchAndEarn");
    }


    #endregion
}
