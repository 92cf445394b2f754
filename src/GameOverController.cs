/*
 * Builds the results screen when a run ends. It picks the standard or missions panel, fills the
 * point labels, works out coins and XP, pays the coins, records high scores and Play Games events,
 * and queues achievements. Update then counts the coin labels up over 1.3 s from
 * coinAnimationStartTime. totalCoins is shared state: prepareValues sets it from the run, a
 * completed mission replaces it with the mission prize, and a finished rewarded ad pays it again
 * and doubles it, then restarts the count. Rewarded-ad handlers are subscribed only while the
 * component is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameOverController : MonoBehaviour {
	public GameObject container;

	public GameObject standardEnd;
	public GameObject missionsEnd;

	public GameObject[] pointGameObjects;

	public GameObject wrongLaneRowGO;

	public GameObject levelContainer;
	public GameObject watchAndEarnButtonGO;

	public GameObject watchAndEarnButtonMissionsGO;
	public GameObject restartButtonMissionsGO;
	public GameObject awardPanelGO;

	public Text[] coinLabels;

	public Text scorePointsLabel;
	public Text distancePointsLabel;
	public Text nearpassPointsLabel;
	public Text highspeedPointsLabel;
	public Text wronglanePointsLabel;
	public Text scoreCoinsLabel;
	public Text distanceCoinsLabel;
	public Text nearpassCoinsLabel;
	public Text highspeedCoinsLabel;
	public Text wronglaneCoinsLabel;
	public Text totalCoinsLabel;
	public Text newHighScore;
	
	public Text levelLabel;
	public Text levelLabelMission;
	public Image levelProgress;
	public Image levelProgressMission;

	public Text labelNextMission;
	public Text labelNextMissionTitle;
	public Text totalCoinsLabelMission;
	
	public Text labelCurrentMissionStatus;
	public GameObject iconCompletedGO;
	public GameObject iconFailedGO;

	public GameObject nextMissionBarGO;

	/// <summary>
	/// Per-row coin amounts cached by prepareValues and read every frame by Update for the count-up
	/// labels.
	/// </summary>
	private int scoreCoins;
	private int distanceCoins;
	private int nearpassCoins;
	private int highspeedCoins;
	private int wronglaneCoins;
	private int totalCoins;
	/// <summary>
	/// XP granted for the run, set and paid in prepareValues.
	/// </summary>
	private int earnedXP;

	/// <summary>
	/// Window of the coin count-up: displayGameOverScreen and a finished rewarded ad both set the
	/// end to start + 1.3 s.
	/// </summary>
	private float coinAnimationStartTime;
	private float coinAnimationEndTime;

	private static GameOverController _instance;
	/// <summary>
	/// Lazily found in the scene on first use; Start then overwrites it with this component.
	/// </summary>
	public static GameOverController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(GameOverController)) as GameOverController;
			}

			return _instance;
		}
	}

	void Start () {
		_instance = this;
	}

	/// <summary>
	/// Tracks the container, not this GameObject. hideGameOverScreen deactivates only the
	/// container, so this turns false while the handlers may still be subscribed.
	/// </summary>
	public static bool isOpen {
		get {
			return instance.container.activeSelf;
		}
	}

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so each enable adds exactly one
	/// subscription. ShowWatchAndEarn(true) either shows the ad button or asks for an ad to load.
	/// </summary>
	void OnEnable () {
		GarnodorManager.mediationRewardedCompleteEvent += mediationRewardedComplete;
		GarnodorManager.mediationRewardedClosedEvent += mediationRewardedClosed;
		GarnodorManager.mediationRewardedLoadedEvent += mediationRewardedLoaded;

		ShowWatchAndEarn(true);
	}

	void OnDisable () {
		GarnodorManager.mediationRewardedCompleteEvent -= mediationRewardedComplete;
		GarnodorManager.mediationRewardedClosedEvent -= mediationRewardedClosed;
		GarnodorManager.mediationRewardedLoadedEvent -= mediationRewardedLoaded;
	}

	public void displayGameOverScreen (bool missionCompleted) {
		// The wrong-lane row is shown in every lane mode except four lanes.
		wrongLaneRowGO.SetActive (ApplicationController.laneType != LaneType.FOURLANES);

		gameObject.SetActive(true);
		
		// Both panels stay active. Alpha hides the unused one, and interactable/blocksRaycasts
		// stop it from taking clicks under the visible one.
		if (ApplicationController.gameType == GameType.MISSIONS) {
			missionsEnd.GetComponent<CanvasGroup>().interactable = true;
			missionsEnd.GetComponent<CanvasGroup>().blocksRaycasts = true;
			standardEnd.GetComponent<CanvasGroup>().interactable = false;
			standardEnd.GetComponent<CanvasGroup>().blocksRaycasts = false;
			
			standardEnd.GetComponent<CanvasGroup>().alpha = 0.0f;
			missionsEnd.GetComponent<CanvasGroup>().alpha = 1.0f;
		} else {
			standardEnd.GetComponent<CanvasGroup>().interactable = true;
			standardEnd.GetComponent<CanvasGroup>().blocksRaycasts = true;
			missionsEnd.GetComponent<CanvasGroup>().interactable = false;
			missionsEnd.GetComponent<CanvasGroup>().blocksRaycasts = false;

			standardEnd.GetComponent<CanvasGroup>().alpha = 1.0f;
			missionsEnd.GetComponent<CanvasGroup>().alpha = 0.0f;
		}

		ShowWatchAndEarn(true);

		MissionsController.Mission mission = MissionsController.instance.GetCurrentMission();
		// Past the last mission there is no current one; its number still comes from the saved id.
		int missionId = mission != null ? mission.id : DataController.instance.currentMissionId;
		
		// The mission status UI is updated only in missions mode, and only when a current mission
		// exists or the mission was completed. Otherwise these objects keep whatever state they
		// had.
		if (ApplicationController.gameType == GameType.MISSIONS && (mission != null || missionCompleted)) {
			if (missionCompleted) {
				GameController.ResetCar();
				iconCompletedGO.SetActive(true);
				iconFailedGO.SetActive(false);
				
				// The status shows missionId - 1 because the current mission is already the next
				// one once a mission is completed.
				labelCurrentMissionStatus.text = (missionId - 1).ToString() + ". " + I2.Loc.ScriptLocalization.missioncompleted;
				// Green status text for a completed mission.
				labelCurrentMissionStatus.color = new Color32(83, 196, 86, 255);

				// The next-mission bar appears only while a mission with this id exists in the
				// list, so it stays hidden after the last mission.
				if (missionId <= MissionsController.instance.GetNumMissions()) {
					nextMissionBarGO.SetActive(true);
					nextMissionBarGO.transform.Find("buttonPlay").GetComponent<Button>().onClick.AddListener(() => buttonMissionsPlayClicked(mission.id));
					watchAndEarnButtonMissionsGO.SetActive(true);
					
					labelNextMission.text = mission.id.ToString() + ". " + I2.Loc.ScriptLocalization.mission;
					labelNextMissionTitle.text = mission.title;
				}
				watchAndEarnButtonMissionsGO.SetActive(true);
				restartButtonMissionsGO.SetActive(false);

				awardPanelGO.SetActive(true);
			} else {
				iconCompletedGO.SetActive(false);
				iconFailedGO.SetActive(true);
				
				labelCurrentMissionStatus.text = I2.Loc.ScriptLocalization.missionfailed;
				// Red status text for a failed mission.
				labelCurrentMissionStatus.color = new Color32(255, 0, 0, 255);
				
				nextMissionBarGO.SetActive(false);
				watchAndEarnButtonMissionsGO.SetActive(false);
				restartButtonMissionsGO.SetActive(true);
				
				awardPanelGO.SetActive(false);
			}	
		}

		// Must run before the mission-prize override, because it fills totalCoins and adds XP from
		// the run's own coins.
		prepareValues();

		// Update reads this window to count the coin labels up.
		coinAnimationStartTime = Time.time;
		coinAnimationEndTime = Time.time + 1.3f;

		// From here isOpen is true, so a rewarded ad completed now is credited to this screen.
		container.SetActive(true);

		DataController.instance.highscoreForMaxDistance = GameController.getFinalDistance();
		
		// A completed mission pays the fixed prize of the mission just finished (the current one is
		// already the next) instead of the run's coins. This must come before addCoins, and after
		// prepareValues has already added XP from the run's coins.
		if (ApplicationController.gameType == GameType.MISSIONS && missionCompleted) {
		    totalCoins = MissionsController.instance.GetMissionById(DataController.instance.currentMissionId - 1).prizeCoin;
		}
		
		// Pays either the run's coins or the mission prize, whichever totalCoins now holds.
		DataController.instance.addCoins(totalCoins, DataController.CoinTransactionType.SINGLEPLAYER);

		// The standard level bar is refreshed only when its container is active; the mission bar
		// below always is.
		if (levelContainer.activeSelf) {
			levelLabel.text = DataController.instance.playerLevel.ToString("N0");
			// The bar fills by the difference of the two values: for example, level 7.4 and
			// playerLevel 7 would fill it to 0.4.
			levelProgress.fillAmount = DataController.instance.level - DataController.instance.playerLevel;
		}

		//mission
		levelLabelMission.text = DataController.instance.playerLevel.ToString("N0");
		levelProgressMission.fillAmount = DataController.instance.level - DataController.instance.playerLevel;

		// Events are sent only while signed in. The coins event gets totalCoins after any
		// mission-prize override.
		if (GarnodorTools.PGS.IsSignedIn) {
			GarnodorTools.PGS.IncrementEvent("EVENT_ID_COINS", totalCoins);
			GarnodorTools.PGS.IncrementEvent("EVENT_ID_NEAR_PASS", GameController.getFinalNearPass());
			GarnodorTools.PGS.IncrementEvent("EVENT_ID_DISTANCE", (int) Mathf.Round(GameController.getFinalDistance()));
			GarnodorTools.PGS.IncrementEvent("EVENT_ID_HIGHSPEED", (int) Mathf.Round(GameController.finalHighspeedDuration));
		}

		// The coin-counting sound plays here only for a completed mission.
		if (missionCompleted) {
			SoundController.instance.playFromPool(AudioType.COIN_COUNTING);
		}
		
		// Stays hidden unless highScoreAnimation reveals it.
		newHighScore.enabled = false;

		bool newHighScoreCheck = false;
		// Race, free ride and missions share the one-way or two-way record, chosen by lane type.
		// Time attack keeps its own record, and any other game type records nothing here.
		if (ApplicationController.gameType == GameType.RACE || ApplicationController.gameType == GameType.FREE_RIDE || ApplicationController.gameType == GameType.MISSIONS) {
			if (ApplicationController.laneType == LaneType.FOURLANES) {
				if (GarnodorTools.PGS.IsSignedIn) {
					GarnodorTools.PGS.SubmitScore("LEADERBOARD_ID_ONE_WAY", (long) GameController.getFinalScore(), string.Empty);
				}

				// Strict comparison, so equalling the stored record is not a new high score.
				if (DataController.instance.highscoreForOneWay < (int) GameController.getFinalScore()) {
					DataController.instance.highscoreForOneWay = (int) GameController.getFinalScore();
					newHighScoreCheck = true;
				}
			} else {
				if (GarnodorTools.PGS.IsSignedIn) {
					GarnodorTools.PGS.SubmitScore("LEADERBOARD_ID_TWO_WAY", (long) GameController.getFinalScore(), string.Empty);
				}

				if (DataController.instance.highscoreForTwoWay < (int) GameController.getFinalScore()) {
					DataController.instance.highscoreForTwoWay = (int) GameController.getFinalScore();
					newHighScoreCheck = true;
				}
			}
		} else if (ApplicationController.gameType == GameType.TIME_ATTACK) {
			if (GarnodorTools.PGS.IsSignedIn) {
				GarnodorTools.PGS.SubmitScore("LEADERBOARD_ID_TIME_ATTACK", (long) GameController.getFinalScore(), string.Empty);
			}

			if (DataController.instance.highscoreForTimeAttack < (int) GameController.getFinalScore()) {
				DataController.instance.highscoreForTimeAttack = (int) GameController.getFinalScore();
				newHighScoreCheck = true;
			}
		}
		
		if (GarnodorTools.PGS.IsSignedIn) {
			// Distance is multiplied before the cast, so the fraction counts. Example: 2.7 km
			// submits 270.
			GarnodorTools.PGS.SubmitScore("LEADERBOARD_ID_DISTANCE", (long) (GameController.getFinalDistance() * 100), string.Empty);
		}

		// An interstitial is shown only when DataController allows it; the banner is always shown.
		if (DataController.instance.shouldDisplayInterstitials) {
			ApplicationController.displayInterstitial();
		}

		ApplicationController.displayBanner();

		unlockAchievements();
		
		GarnodorTools.Analytics.LogScreen("Game Over");

		// The high-score reveal starts last, after all results are recorded.
		if (newHighScoreCheck) {
			StartCoroutine(highScoreAnimation());
		}
	}

	/// <summary>
	/// After a 0.5 s delay, over 0.15 s it shrinks the label from 4x to normal size, turns it from
	/// 10° to 0° and fades its alpha from 0 to 1. The final values are then set exactly, because
	/// the last frame can stop short of t = 1.
	/// </summary>
	private IEnumerator highScoreAnimation () {
		yield return new WaitForSeconds(0.5f);
		SoundController.instance.playFromPool(AudioType.UI_HIGHSCORE);

		float start = Time.time;
		float duration = 0.15f;
		float end = start + duration;
		Vector3 startScale = Vector3.one * 4;
		Vector3 endScale = Vector3.one;
		Color startColor = new Color(1.0f, 0.77f, 0.0f, 0.0f);
		Color endColor = new Color(1.0f, 0.77f, 0.0f, 1.0f);
		Quaternion startRotation = Quaternion.Euler(0.0f, 0.0f, 10.0f);
		Quaternion endRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		newHighScore.enabled = true;
		// t = (Time.time - start) / duration. At 0.075 s in, t is 0.5: scale 2.5, tilt about 5°,
		// alpha 0.5.
		while (Time.time < end) {
			newHighScore.rectTransform.localScale = Vector3.Lerp(startScale, endScale, (Time.time - start) / duration);
			newHighScore.rectTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, (Time.time - start) / duration);
			newHighScore.color = Color.Lerp(startColor, endColor, (Time.time - start) / duration);
			
			yield return new  WaitForEndOfFrame();
		}

		newHighScore.color = endColor;
		newHighScore.rectTransform.localScale = endScale;
		newHighScore.rectTransform.localRotation = endRotation;
	}

	/// <summary>
	/// Free ride earns no achievements. Every tier is checked on its own, so one run can queue
	/// bronze, silver and gold together. All queued ids are unlocked in the one call at the end.
	/// </summary>
	private void unlockAchievements () {
		if (ApplicationController.gameType == GameType.FREE_RIDE) {
			return;
		}

		// Gas tiers need to be strictly above their threshold; the other tiers accept equality.
		if (GameController.carController.maxGasDuration > Constants.achievementNoBrakeBronzeDuration) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_GAS_20");
		}

		if (GameController.carController.maxGasDuration > Constants.achievementNoBrakeSilverDuration) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_GAS_50");
		}

		if (GameController.carController.maxGasDuration > Constants.achievementNoBrakeGoldDuration) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_GAS_90");
		}

		// Final distance is in kilometres and is scaled to metres to match the constants: 5.2 km
		// compares as 5200.
		if (GameController.getFinalDistance() * 1000.0f >= Constants.achievementAroundTheWorldBronzeMetres) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_DISTANCE_5000");
		}

		if (GameController.getFinalDistance() * 1000.0f >= Constants.achievementAroundTheWorldSilverMetres) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_DISTANCE_15000");
		}

		if (GameController.getFinalDistance() * 1000.0f >= Constants.achievementAroundTheWorldGoldMetres) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_DISTANCE_20000");
		}

		if (GameController.getFinalScore() >= Constants.achievementTheChampionBronzeScore) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_SCORE_10000");
		}

		if (GameController.getFinalScore() >= Constants.achievementTheChampionSilverScore) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_SCORE_50000");
		}

		if (GameController.getFinalScore() >= Constants.achievementTheChampionGoldScore) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_SCORE_100000");
		}

		if (GameController.maxScoreMultiplier >= Constants.achievementOnFireBronzeCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_MULTIPLIER_10");
		}

		if (GameController.maxScoreMultiplier >= Constants.achievementOnFireSilverCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_MULTIPLIER_30");
		}

		if (GameController.maxScoreMultiplier >= Constants.achievementOnFireGoldCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_MULTIPLIER_50");
		}

		// Time-attack duration tiers are checked only in time-attack mode.
		if (ApplicationController.gameType == GameType.TIME_ATTACK) {
			if (GameController.timeAttackTotalDuration >= Constants.achievementCoffeeBreakBronzeDuration) {
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_TIME_ATTACK_80");
			}

			if (GameController.timeAttackTotalDuration >= Constants.achievementCoffeeBreakSilverDuration) {
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_TIME_ATTACK_120");
			}

			if (GameController.timeAttackTotalDuration >= Constants.achievementCoffeeBreakGoldDuration) {
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_TIME_ATTACK_150");
			}
		}

		if (GameController.getFinalNearPass() >= Constants.achievementUndeathBronzeCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_NEAR_PASS_30");
		}

		if (GameController.getFinalNearPass() >= Constants.achievementUndeathSilverCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_NEAR_PASS_50");
		}

		if (GameController.getFinalNearPass() >= Constants.achievementUndeathGoldCount) {
			Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_NEAR_PASS_80");
		}

		Achievements.unlockPendingAchievements();
	}

	/// <summary>
	/// Only the container and banner are hidden; this GameObject stays active.
	/// </summary>
	public void hideGameOverScreen () {
		container.SetActive(false);
		ApplicationController.hideBanner();
	}

	/// <summary>
	/// The missions branch runs every frame with no time window. Mathf.Lerp clamps t to 0..1, so
	/// after 1.3 s the label stays at totalCoins. The other branch uses the same clamp, so rows
	/// whose start offset has not come yet show +0.
	/// </summary>
	void Update () {
		if (ApplicationController.gameType == GameType.MISSIONS) {
			totalCoinsLabelMission.text = "+" + Mathf.Lerp(0, totalCoins, (Time.time - coinAnimationStartTime) / 1.3f).ToString("0");
		} else if (Time.time > coinAnimationStartTime && Time.time < coinAnimationEndTime + Time.deltaTime) {
			// Each row counts up over 0.5 s, starting 0.2 s after the previous row. The last row
			// starts at 0.8 s and finishes at 1.3 s, matching coinAnimationEndTime; the first frame
			// past that end sets every label to its exact amount.
			scoreCoinsLabel.text = "+" + Mathf.Lerp(0, scoreCoins, (Time.time - coinAnimationStartTime) / 0.5f).ToString("0");
			distanceCoinsLabel.text = "+" + Mathf.Lerp(0, distanceCoins, (Time.time - coinAnimationStartTime - 0.2f) / 0.5f).ToString("0");
			nearpassCoinsLabel.text = "+" + Mathf.Lerp(0, nearpassCoins, (Time.time - coinAnimationStartTime - 0.4f) / 0.5f).ToString("0");
			highspeedCoinsLabel.text = "+" + Mathf.Lerp(0, highspeedCoins, (Time.time - coinAnimationStartTime - 0.6f) / 0.5f).ToString("0");
			wronglaneCoinsLabel.text = "+" + Mathf.Lerp(0, wronglaneCoins, (Time.time - coinAnimationStartTime - 0.8f) / 0.5f).ToString("0");
			totalCoinsLabel.text = "+" + Mathf.Lerp(0, totalCoins, (Time.time - coinAnimationStartTime) / 1.3f).ToString("0");
			
			totalCoinsLabelMission.text = "+" + Mathf.Lerp(0, totalCoins, (Time.time - coinAnimationStartTime) / 1.3f).ToString("0");
		}		
	}

	/// <summary>
	/// Fills the point labels, clears the coin labels so the count-up starts blank, caches the coin
	/// amounts for Update, and pays the XP.
	/// </summary>
	private void prepareValues () {
		scorePointsLabel.text = GameController.getFinalScore().ToString("N0");
		distancePointsLabel.text = string.Format("{0} KM", GameController.getFinalDistance().ToString("0.0"));
		nearpassPointsLabel.text = GameController.getFinalNearPass().ToString("0");
		highspeedPointsLabel.text = string.Format("{0} {1}", GameController.getFinalHighSpeed(), I2.Loc.ScriptLocalization.seconds);
		wronglanePointsLabel.text = string.Format("{0} {1}", GameController.getFinalWrongLane(), I2.Loc.ScriptLocalization.seconds);
		
		scoreCoinsLabel.text = string.Empty;
		distanceCoinsLabel.text = string.Empty;
		nearpassCoinsLabel.text = string.Empty;
		highspeedCoinsLabel.text = string.Empty;
		wronglaneCoinsLabel.text = string.Empty;
		totalCoinsLabel.text = string.Empty;
		totalCoinsLabelMission.text = string.Empty;

		scoreCoins = GameController.getFinalScoreCoins();
		distanceCoins = GameController.getFinalDistanceCoins();
		nearpassCoins = GameController.getFinalNearPassCoins();
		highspeedCoins = GameController.getFinalHighSpeedCoins();
		wronglaneCoins = GameController.getFinalWrongLaneCoins();
		totalCoins = GameController.getFinalTotalCoins();

		// In these modes XP is the run's XP plus its coins, before any mission prize. For example,
		// 300 XP and 120 coins give 420.
		if (ApplicationController.gameType == GameType.RACE || ApplicationController.gameType == GameType.FREE_RIDE || ApplicationController.gameType == GameType.MISSIONS || ApplicationController.gameType == GameType.TIME_ATTACK) {
			earnedXP = GameController.getFinalXP();
			earnedXP += totalCoins;
		} else if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			// A multiplayer loss earns no XP.
			earnedXP = 0;
			if (MultiplayerUIController.isWin) {
				earnedXP = GameController.getFinalXP();
			}
		} else {
			earnedXP = 0;
		}

		DataController.instance.addXP(earnedXP);
	}

	/// <summary>
	/// If no rewarded ad is ready, the click only plays its sound.
	/// </summary>
	public void buttonWatchAndEarnClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		if (GarnodorTools.Mediation.IsRewardedReady()) {
			GarnodorTools.Mediation.DisplayRewarded();
		}
	}

	/// <summary>
	/// In missions mode totalCoins becomes twice the prize of the mission just finished, and one
	/// more prize is paid on top of the one paid at game over: a prize of 50 pays 50 now and counts
	/// up to 100. In other modes the run's coins are paid again and doubled for display: 120 counts
	/// up to 240.
	/// </summary>
	private void mediationRewardedComplete(string reward) {
		// Only the results screen's own ad doubles its reward, not the continue screen's.
		if (!isOpen) {
			return;
		}

		if (ApplicationController.gameType == GameType.MISSIONS) {
			// The prize of the mission just finished; the current one is already the next.
			MissionsController.Mission mission = MissionsController.instance.GetMissionById(DataController.instance.currentMissionId - 1);
			
			totalCoins = 2 * mission.prizeCoin;
			DataController.instance.addCoins(mission.prizeCoin, DataController.CoinTransactionType.REWARDEDAD);

		} else {
			DataController.instance.addCoins(totalCoins, DataController.CoinTransactionType.REWARDEDAD);
			totalCoins *= 2;
		}


		// The button is hidden so the reward cannot be claimed twice from this screen.
		ShowWatchAndEarn(false);

		DataController.instance.lastWatchAndEarnTime = Utilities.currentTimestamp;

		awardPanelGO.transform.Find("totalCoins/coinParticles").GetComponent<ParticleSystem>().Play();

		// Restarts the count-up so the labels climb to the doubled total.
		coinAnimationStartTime = Time.time;
		coinAnimationEndTime = Time.time + 1.3f;

		MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);

		Debug.Log("mediationRewardedComplete");
	}

	private void mediationRewardedClosed() {
		// Closing a rewarded ad triggers caching of the next interstitial.
		ApplicationController.cacheInterstitial();
		
		Debug.Log("mediationRewardedClosed");
	}

	private void mediationRewardedLoaded() {
		Debug.Log("mediationRewardedLoaded");
	}

	/// <summary>
	/// With true, the current mode's ad button is shown only if a rewarded ad is ready. Otherwise
	/// an ad is requested and the button is left as it was. With false, the current mode's button
	/// is hidden.
	/// </summary>
	private void ShowWatchAndEarn(bool enabled) {
		if (enabled) {
			if (GarnodorTools.Mediation.IsRewardedReady()) {
				if (ApplicationController.gameType == GameType.MISSIONS) {
					watchAndEarnButtonMissionsGO.SetActive (true);
				} else {
					watchAndEarnButtonGO.SetActive (true);
				}
			} else {
				GarnodorTools.Mediation.RequestRewarded();
			}
		} else {
			if (ApplicationController.gameType == GameType.MISSIONS) {
				watchAndEarnButtonMissionsGO.SetActive (false);
			} else {
				watchAndEarnButtonGO.SetActive (false);

			}

		}
		Debug.Log("ShowWatchAndEarn");
	}

	/// <summary>
	/// Puts time back to normal speed before leaving the results screen. An unknown mission id does
	/// nothing beyond that and the click sound.
	/// </summary>
	public void buttonMissionsPlayClicked (int missionId) {
		Time.timeScale = 1.0f;
		
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

		MissionsController.Mission mission = MissionsController.instance.GetMissionById(missionId);
		if (mission != null) {
			ApplicationController.hideBanner();
			MissionsController.MissionRules missionRules = mission.GetRules();
			
			// Missions with a wrong-lane-time rule are played on two lanes; all others on four
			// lanes.
			LaneType missionLaneType = LaneType.FOURLANES;
			if (missionRules.IsRuleExist(MissionsController.RuleType.WrongLaneTime)) {
				missionLaneType = LaneType.TWOLANES;
			}
			
			ApplicationController.gameType = GameType.MISSIONS;
			ApplicationController.laneType = missionLaneType;
			
			LoadingController.display();
			
			MenuSoundController.stopMenuMusic();
			
			string[] selectLevelList = {"village","desert", "city", "winter"};
			System.Random rnd = new System.Random();
			// Next's upper bound is exclusive, so any of the four level names can be picked.
			ApplicationController.selectedLevel = selectLevelList[rnd.Next(0, selectLevelList.Length)];
			
			// Loads the scene named "game" with the mode, lane type and level set above.
			Application.LoadLevel("game");
		}

	}
}
