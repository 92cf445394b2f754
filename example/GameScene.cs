/*
 * Builds the race scene from code alone: every controller gets its own root object, and its widget
 * fields are pointed at child objects created on the spot, so it finds its labels, images and
 * buttons without a scene asset. Build makes sure the application object exists, then creates the
 * game controller, camera, input, HUD and game-over screen, the continue, pause, tutorial and
 * free-ride screens, the overlays shared with the menu scene and the multiplayer panels. Each
 * private helper creates one named object under a parent with a single component, so every widget
 * gets a readable path. Several controllers start disabled, and most screens sit in inactive
 * containers or panels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The race scene "game": one object per controller, the HUD and the race's screens.
public static class GameScene
{
	public static void Build()
	{
		// Returns at once when an ApplicationController instance already exists, so building this
		// scene after the menu does not add a second application object.
		MainMenuScene.EnsureAppObject();

		GameController gc = New("GameController", null).AddComponent<GameController>();
		// Resources.Load gives null when nothing lives at General/FinishLine, and that value is
		// stored without a check.
		gc.finishLinePrefab = Resources.Load<GameObject>("General/FinishLine");
		// Label always makes its object active, so the connection-lost text has to be switched off
		// afterwards; the controller keeps it as a GameObject so it can toggle the whole object.
		gc.connectionLostLabel = Label(gc.transform, "connectionLostLabel", "CONNECTION LOST").gameObject;
		gc.connectionLostLabel.SetActive(false);
		// The waiting panel is created inactive, which also hides its title and cancel button,
		// even though those children keep their own active flags set.
		gc.waitingOpponentGO = New("waitingOpponent", gc.transform, false);
		Label(gc.waitingOpponentGO.transform, "title", "Waiting for the opponent...");
		Btn(gc.waitingOpponentGO.transform, "cancel", "Cancel Rematch", gc.rematchCancelButtonClicked);

		GameObject cam = New("Main Camera", null);
		cam.AddComponent<Camera>();
		// The camera component is live from the start, but its controller stays disabled.
		cam.AddComponent<CameraController>().enabled = false;

		// Made before the HUD and the game-over screen because their pause, restart, home and
		// high-score buttons bind to this instance's methods, and a delegate to an instance method
		// needs the instance to exist.
		InputController input = New("InputController", null).AddComponent<InputController>();
		BuildHud(input);
		BuildGameOver(input);

		// Both controllers exist from the start but stay disabled.
		New("SoundController", null).AddComponent<SoundController>().enabled = false;
		New("ExtraTimeController", null).AddComponent<ExtraTimeController>().enabled = false;

		ExtraLifeUIController life = New("ExtraLifeUIController", null).AddComponent<ExtraLifeUIController>();
		// Container hands back the inactive "container" object through the out field and returns
		// its transform, so every widget built under c stays hidden while that container is off.
		Transform c = Container(life, out life.container);
		Label(c, "title", "CONTINUE?");
		life.ticketsLabel = Label(c, "tickets", "0");
		// Only the ticket and watch buttons are kept, as GameObjects, so each choice can be shown
		// or hidden; the No Thanks button is not stored.
		life.ticketButtonGO = Btn(c, "ticket", "Use Ticket", life.buttonTicketClicked).gameObject;
		life.watchButtonGO = Btn(c, "watch", "Watch Ad", life.buttonWatchClicked).gameObject;
		Btn(c, "no", "No Thanks", life.buttonNoClicked);

		PauseController pause = New("PauseController", null).AddComponent<PauseController>();
		c = Container(pause, out pause.container);
		Label(c, "title", "PAUSED");
		pause.scoreLabel = Label(c, "score", "0");
		pause.distanceLabel = Label(c, "distance", "0.00 KM");
		// The pause screen's buttons call InputController rather than PauseController, so the
		// pause controller is only given its container and two labels.
		Btn(c, "resume", "Resume", input.resumeClicked);
		Btn(c, "restart", "Restart", input.restartClicked);
		Btn(c, "home", "Home", input.homeClicked);
		Btn(c, "settings", "Settings", input.settingsClicked);

		TutorialController tut = New("TutorialController", null).AddComponent<TutorialController>();
		c = Container(tut, out tut.container);
		// Each tutorial page is an inactive panel holding one text label, so each page can be
		// switched on by itself.
		tut.controlsPanel = Panel(c, "controlsPanel", "Tilt your phone to steer. Hold the gas pedal to speed up.");
		tut.highSpeedPanel = Panel(c, "highSpeedPanel", "Ride over 100 km/h to earn high speed bonus.");
		tut.nitroPanel = Panel(c, "nitroPanel", "Near passes fill your nitro. Hold the nitro button to boost.");
		Btn(c, "close", "Got It", tut.buttonCloseClicked);

		FreeModeSettingsController free = New("FreeModeSettingsController", null).AddComponent<FreeModeSettingsController>();
		c = Container(free, out free.container);
		Label(c, "title", "FREE RIDE");
		free.speedLabel = Label(c, "speed", "");
		free.densityLabel = Label(c, "density", "");
		// A foreach variable is fresh on each pass, so each lambda keeps its own speed: the button
		// named speed60, labelled "60 km/h", calls setSpeed(60).
		foreach (float kmh in new[] { 40f, 60f, 80f }) {
			Btn(c, "speed" + kmh, kmh + " km/h", () => free.setSpeed(kmh));
		}
		string[] densityNames = { "Low", "Medium", "High" };
		float[] densities = { 0.25f, 0.5f, 0.8f };
		for (int i = 0; i < 3; i++) {
			// The density is copied into a local because the for variable i is shared by every
			// lambda; reading densities[i] at click time would see i equal to 3 and go out of
			// range. Example: "Medium Traffic" captures 0.5.
			float d = densities[i];
			Btn(c, "density" + densityNames[i], densityNames[i] + " Traffic", () => free.setDensity(d));
		}
		Btn(c, "start", "Start", free.buttonStartClicked);

		// AddOverlays creates the popup, loading and settings screens, the same ones the menu
		// scene builds.
		MainMenuScene.AddOverlays();
		// Has to come after AddOverlays, which is what creates the LoadingController object.
		LoadingController.display();

		MultiplayerUIController mp = New("MultiplayerUIController", null).AddComponent<MultiplayerUIController>();
		// The multiplayer controller is disabled, and both of its panels start inactive: the race
		// panel with the opponent labels and the ending panel with the results.
		mp.enabled = false;
		mp.racePanel = New("racePanel", mp.transform, false);
		mp.opponentNameLabel = Label(mp.racePanel.transform, "opponentName", "");
		mp.opponentDistanceLabel = Label(mp.racePanel.transform, "opponentDistance", "");
		mp.opponentMultiplierLabel = Label(mp.racePanel.transform, "opponentMultiplier", "");
		mp.endingPanel = New("endingPanel", mp.transform, false);
		Transform end = mp.endingPanel.transform;
		mp.resultLabel = Label(end, "result", "");
		mp.selfTimeLabel = Label(end, "selfTime", "");
		mp.opponentTimeLabel = Label(end, "opponentTime", "");
		mp.potLabel = Label(end, "pot", "");
		Btn(end, "rematch", "Rematch", mp.ButtonRematchClicked);
		Btn(end, "home", "Home", mp.ButtonHomeClicked);
	}

	// The race HUD; InGameController is enabled by GameController.carReady once the bike exists.
	static void BuildHud(InputController input)
	{
		InGameController hud = New("InGameController", null).AddComponent<InGameController>();
		hud.enabled = false;
		// Unlike the Container helper, this container is created active, so the speed, distance
		// and score widgets under it are active from the start even though the controller is
		// disabled.
		Transform c = New("container", hud.transform).transform;
		hud.container = c.gameObject;
		hud.speedAmountLabel = Label(c, "speed", "0");
		hud.distanceBGSprite = Img(c, "distanceBG");
		hud.distanceAmountLabel = Label(c, "distance", "0.00");
		hud.distanceUnitLabel = Label(c, "distanceUnit", "KM");
		hud.timeLeftBGSprite = Img(c, "timeLeftBG");
		// The time-left widgets keep their objects active but have their Image, Mask or Text
		// components disabled, so they draw nothing until a component is enabled again.
		hud.timeLeftBGSprite.enabled = false;
		// A Mask clips its children to its own graphic, so the stripes image made next as a child
		// of timeLeftBG can show only inside that background.
		hud.timeLeftBGMask = hud.timeLeftBGSprite.gameObject.AddComponent<Mask>();
		hud.timeLeftBGMask.enabled = false;
		hud.extraTimeAnimationSprite = Img(hud.timeLeftBGSprite.transform, "extraTimeStripes");
		hud.extraTimeAnimationSprite.enabled = false;
		hud.timeLeftAmountLabel = Label(c, "timeLeft", "");
		hud.timeLeftAmountLabel.enabled = false;
		hud.scoreLeft = Score(c, "scoreLeft");
		hud.scoreRight = Score(c, "scoreRight");
		hud.timerLabel = Label(c, "countdown", "");
		hud.timerLabel.enabled = false;
		Btn(c, "pause", "Pause", input.pauseClicked);

		hud.notificationForHighSpeedText = Label(c, "highSpeedNotification", "");
		hud.notificationForHighSpeedGO = hud.notificationForHighSpeedText.gameObject;
		hud.notificationForHighSpeedGO.SetActive(false);
		hud.notificationForWrongLaneText = Label(c, "wrongLaneNotification", "");
		hud.notificationForWrongLaneGO = hud.notificationForWrongLaneText.gameObject;
		hud.notificationForWrongLaneGO.SetActive(false);

		hud.nearPassContainer = New("nearPass", c).GetComponent<RectTransform>();
		// The 1280 by 720 size is the frame that the near-pass positions set below refer to.
		hud.nearPassContainer.sizeDelta = new Vector2(1280, 720);
		hud.nearPassTexts = new Text[3];
		// The three texts pair by index with the three positions below; each gets a Shadow and
		// starts with its Text disabled.
		for (int i = 0; i < 3; i++) {
			hud.nearPassTexts[i] = Label(hud.nearPassContainer, "nearPassText" + i, "");
			hud.nearPassTexts[i].gameObject.AddComponent<Shadow>();
			hud.nearPassTexts[i].enabled = false;
		}
		// The x values 320, 640 and 960 are a quarter, a half and three quarters of the 1280-wide
		// container, all at height 220.
		hud.nearPassPositions = new[] { new Vector2(320, 220), new Vector2(640, 220), new Vector2(960, 220) };

		// Both broken-glass overlays start inactive, each holding an empty RawImage.
		hud.brokenGlassLeftGO = New("brokenGlassLeft", c, false);
		hud.brokenGlassLeftGO.AddComponent<RawImage>();
		hud.brokenGlassRightGO = New("brokenGlassRight", c, false);
		hud.brokenGlassRightGO.AddComponent<RawImage>();

		// the bar starts shown: GameController.Start writes its title before InGameController.Start hides it outside missions
		MissionUI m = hud.currentMission = new MissionUI();
		m.missionObj = New("missionBar", c);
		Transform bar = m.missionObj.transform;
		m.title = Label(bar, "title", "");
		m.iconCheck = Img(bar, "iconCheck");
		m.iconRocket = Img(bar, "iconRocket");
		m.iconFailed = Img(bar, "iconFailed");
		// Only the rocket icon starts visible; the check and failed icons are disabled.
		m.iconCheck.enabled = m.iconFailed.enabled = false;
		// The stats object is inactive, and Stat makes each stat inactive as well, so a stat shows
		// only when both it and this object are switched on.
		m.missionStatsObj = New("missionStats", bar, false);
		// Only the stat objects are stored; their value text is a child named "value" with no
		// field of its own.
		m.statTimeLeft = Stat(m.missionStatsObj.transform, "statTimeLeft", "TIME");
		m.statNearPass = Stat(m.missionStatsObj.transform, "statNearPass", "NEAR PASS");
		m.wrongLaneTime = Stat(m.missionStatsObj.transform, "wrongLaneTime", "WRONG LANE");
	}

	/// <summary>
	/// Builds two end panels under one closed container: a standard summary and a mission summary,
	/// both active objects whose visibility and clicks go through their CanvasGroups.
	/// </summary>
	static void BuildGameOver(InputController input)
	{
		GameOverController g = New("GameOverController", null).AddComponent<GameOverController>();
		g.enabled = false;
		Transform c = Container(g, out g.container);

		g.standardEnd = New("standardEnd", c);
		// This CanvasGroup keeps its default values, so the standard panel is the visible,
		// clickable one at first.
		g.standardEnd.AddComponent<CanvasGroup>();
		Transform s = g.standardEnd.transform;
		Label(s, "title", "GAME OVER");
		Row(s, "scoreRow", "Score", out g.scorePointsLabel, out g.scoreCoinsLabel);
		Row(s, "distanceRow", "Distance", out g.distancePointsLabel, out g.distanceCoinsLabel);
		Row(s, "nearPassRow", "Near Pass", out g.nearpassPointsLabel, out g.nearpassCoinsLabel);
		Row(s, "highSpeedRow", "High Speed", out g.highspeedPointsLabel, out g.highspeedCoinsLabel);
		// Only the wrong-lane row keeps its GameObject, so it is the one row that can be hidden as
		// a whole.
		g.wrongLaneRowGO = Row(s, "wrongLaneRow", "Wrong Lane", out g.wronglanePointsLabel, out g.wronglaneCoinsLabel);
		g.totalCoinsLabel = Label(s, "totalCoins", "");
		g.newHighScore = Label(s, "newHighScore", "NEW HIGH SCORE!");
		g.newHighScore.enabled = false;
		g.levelContainer = New("level", s);
		g.levelLabel = Label(g.levelContainer.transform, "levelLabel", "");
		g.levelProgress = Img(g.levelContainer.transform, "levelProgress");
		g.watchAndEarnButtonGO = Btn(s, "watchAndEarn", "Watch & Earn", g.buttonWatchAndEarnClicked).gameObject;
		g.watchAndEarnButtonGO.SetActive(false);
		Btn(s, "restart", "Restart", input.restartClicked);
		Btn(s, "home", "Home", input.homeClicked);
		Btn(s, "highScores", "High Scores", input.highScoresClicked);

		g.missionsEnd = New("missionsEnd", c);
		CanvasGroup group = g.missionsEnd.AddComponent<CanvasGroup>();
		// Alpha 0 with interactable and blocksRaycasts off makes the mission panel invisible and
		// unclickable while still active; the console's click command likewise skips buttons under
		// a CanvasGroup that blocks no raycasts.
		group.alpha = 0;
		group.interactable = group.blocksRaycasts = false;
		Transform m = g.missionsEnd.transform;
		g.labelCurrentMissionStatus = Label(m, "missionStatus", "");
		g.iconCompletedGO = Img(m, "iconCompleted").gameObject;
		g.iconFailedGO = Img(m, "iconFailed").gameObject;
		g.awardPanelGO = New("awardPanel", m);
		g.totalCoinsLabelMission = Label(g.awardPanelGO.transform, "totalCoins", "");
		// A particle system sits under the mission total-coins label.
		New("coinParticles", g.totalCoinsLabelMission.transform).AddComponent<ParticleSystem>();
		g.levelLabelMission = Label(m, "levelLabel", "");
		g.levelProgressMission = Img(m, "levelProgress");
		g.nextMissionBarGO = New("nextMissionBar", m, false);
		g.labelNextMission = Label(g.nextMissionBarGO.transform, "nextMission", "");
		g.labelNextMissionTitle = Label(g.nextMissionBarGO.transform, "nextMissionTitle", "");
		// The Play button gets no handler here, because Btn skips AddListener for a null action.
		Btn(g.nextMissionBarGO.transform, "buttonPlay", "Play", null);
		// Both Watch & Earn buttons call the same handler; they are stored separately only as
		// GameObjects, one per panel.
		g.watchAndEarnButtonMissionsGO = Btn(m, "watchAndEarn", "Watch & Earn x2", g.buttonWatchAndEarnClicked).gameObject;
		g.watchAndEarnButtonMissionsGO.SetActive(false);
		g.restartButtonMissionsGO = Btn(m, "restart", "Retry", input.restartClicked).gameObject;
		Btn(m, "home", "Home", input.homeClicked);
	}

	/// <summary>
	/// SetParent with false keeps the new object's local position, rotation and scale instead of
	/// preserving a world pose, and a null parent leaves it at the root. The active flag is set
	/// last and applies to this object only.
	/// </summary>
	static GameObject New(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		go.SetActive(active);
		return go;
	}

	// a screen's container, closed
	static Transform Container(Component screen, out GameObject container)
	{
		// The same object is given out twice: as the GameObject for the controller's container
		// field and as a transform to build children under.
		container = New("container", screen.transform, false);
		return container.transform;
	}

	/// <summary>
	/// The label object is always active; only its text is set, with no font or layout.
	/// </summary>
	static Text Label(Transform parent, string name, string text)
	{
		Text t = New(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Img(Transform parent, string name)
	{
		return New(name, parent).AddComponent<Image>();
	}

	/// <summary>
	/// Adds an Image as the button's target graphic, a child label named "label" and, when an
	/// action is given, one click listener.
	/// </summary>
	static Button Btn(Transform parent, string name, string label, UnityAction action)
	{
		Button b = New(name, parent).AddComponent<Button>();
		b.targetGraphic = b.gameObject.AddComponent<Image>();
		Label(b.transform, "label", label);
		if (action != null) {
			b.onClick.AddListener(action);
		}
		return b;
	}

	static GameObject Panel(Transform parent, string name, string text)
	{
		// Panels start inactive, unlike labels and images.
		GameObject panel = New(name, parent, false);
		Label(panel.transform, "text", text);
		return panel;
	}

	/// <summary>
	/// Puts a title, points and coins label under one active row and gives the two value labels
	/// out.
	/// </summary>
	static GameObject Row(Transform parent, string name, string title, out Text points, out Text coins)
	{
		GameObject row = New(name, parent);
		Label(row.transform, "title", title);
		points = Label(row.transform, "points", "");
		coins = Label(row.transform, "coins", "");
		return row;
	}

	static GameObject Stat(Transform parent, string name, string title)
	{
		// A stat starts inactive, with its value label at "0" ahead of its title.
		GameObject stat = New(name, parent, false);
		Label(stat.transform, "value", "0");
		Label(stat.transform, "title", title);
		return stat;
	}

	/// <summary>
	/// ScoreUI is a plain object here, not a component; its background and score text start visible
	/// while the three multiplier widgets are disabled.
	/// </summary>
	static ScoreUI Score(Transform parent, string name)
	{
		Transform t = New(name, parent).transform;
		ScoreUI s = new ScoreUI();
		s.BG = Img(t, "BG");
		s.Text = Label(t, "Text", "0");
		s.MultiplierBG = Img(t, "MultiplierBG");
		s.MultiplierFG = Img(t, "MultiplierFG");
		s.MultiplierText = Label(t, "MultiplierText", "");
		s.MultiplierBG.enabled = s.MultiplierFG.enabled = s.MultiplierText.enabled = false;
		return s;
	}
}
