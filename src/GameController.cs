/*
 * Runs one race from scene start to game over, and keeps the race state in static fields that
 * other controllers read. Start loads the level, the traffic and the cars. It then calls
 * resetProperties and carReady, which enables the scene controllers and either opens free-mode
 * settings, shows the controls tutorial or starts the countdown. When the countdown ends,
 * screenTimerEnded sets INGAME and raises gameStarted or gameResumed. Each frame Update advances
 * mission rules, the time-attack clock, multiplier decay and the slow-motion and nitro budgets. In
 * multiplayer it also checks the finish line and replays the opponent's timed events. Crashes end
 * in a revive, a continue offer or prepareFinalValues followed by displayGameOver, and the coin
 * getters read those final values.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Common;
using GarnodorTools;
using I2.Loc;
using System.Linq;

/// <summary>
/// Start and resetProperties reset most static fields for each run. Static fields that neither of
/// them resets keep their values from the previous race.
/// </summary>
public class GameController : MonoBehaviour
{

	public GameObject finishLinePrefab;
	/// <summary>
	/// Seconds after the last near pass during which the score multiplier stays raised. If the last
	/// near pass came at Time.time 10, Update drops the multiplier back to 1 once Time.time passes
	/// 14.
	/// </summary>
	private const float nearPassMaximumDuration = 4f; 
	/// <summary>
	/// Base points for one near pass, scaled by the multiplier at that moment: a multiplier of 3
	/// gives 300 points.
	/// </summary>
	private const float nearPassScore = 100f;
	/// <summary>
	/// Within this class only playerMadeNearPass adds to this score, and resetProperties sets it
	/// back to 0.
	/// </summary>
	public static float selfScore = 0;
	public static float opponentScore = 0;

	public GameObject waitingOpponentGO;

	//crash particle
	private GameObject crashParticleGO;
	private ParticleSystem crashParticle;

	public static bool isSlowMotionActive = false;
	/// <summary>
	/// isNitroActive means the boost is running, while isNitroDown means the button is held. The
	/// two differ when the button is held with an empty tank; a later near pass refills the tank
	/// and restarts the boost through nitroPressed.
	/// </summary>
	public static bool isNitroActive = false;
	public static bool isNitroDown = false;
	public delegate void GameStatusHandler ();

	/// <summary>
	/// The static events are raised only after a null check, so it is fine for them to have no
	/// subscribers.
	/// </summary>
	public static event GameStatusHandler gamePaused;
	public static event GameStatusHandler gameResumed;
	public static event GameStatusHandler gameStarted;
	public static event GameStatusHandler gameEnded;
	public static event GameStatusHandler gameRestarted;
	public delegate void ExtraTimeStatusHandler ();
	public static event ExtraTimeStatusHandler extraTimeStarted;
	public static event ExtraTimeStatusHandler extraTimeEnded;
	/// <summary>
	/// Time.time of the latest near pass by this player or by the replayed opponent. It is the
	/// starting point of the multiplier decay window.
	/// </summary>
	public static float lastSelfNearPassTime = 0;
	public static float lastOpponentNearPassTime = 0;

	/// <summary>
	/// A plain wrapper over the public _gameStatus field, so writing through either has the same
	/// effect. Start sets the value to STARTING before anything reads it.
	/// </summary>
	public static GameStatus gameStatus {
		get { return _gameStatus; }
		set { _gameStatus = value; }
	}
	public static GameStatus _gameStatus = GameStatus.INGAME;
	public static float lastCrashTime = 0;
	/// <summary>
	/// While this is true, Update makes the time-attack clock grow instead of shrink.
	/// </summary>
	public static bool isInExtraTime = false;

	/// <summary>
	/// Set once the current mission finishes or fails. After that, Update stops evaluating the
	/// mission rules, and displayGameOver does not log a second failure.
	/// </summary>
	private bool isMissionFinished = false;

	/// <summary>
	/// Set in Start. resetProperties, slowmotionPressed and the multiplayer code all dereference
	/// it, so they must not run before Start.
	/// </summary>
	public static CarController carController;
	public static CarController opponentController;
	public InGameController inGameController;
	public MultiplayerUIController multiplayerUIController;
	public GameOverController gameOverController;
	public LevelController levelController;
	public TrafficController trafficController;
	public MultiPlayerTrafficController multiplayerTrafficController;
	public CameraController cameraController;
	public SoundController soundController;
	public ExtraTimeController extraTimeController;
	public ExtraLifeUIController extraLifeUIController;
	/// <summary>
	/// In kilometres: prepareFinalValues divides the car's z position by 1000.
	/// </summary>
	private static float finalDistance;
	public static float currentOppositeLaneDuration = 0;
	/// <summary>
	/// Counts continuous seconds at speed 100 or more while INGAME outside free ride. It drops to 0
	/// as soon as the speed falls below 100.
	/// </summary>
	public static float currentHighSpeedDuration = 0;
	public static bool willDisplayTutorialForHighSpeed = false;
	public static bool willDisplayTutorialForNitro = false;
	public static float timeAttackStartTime;
	public static float timeAttackTotalDuration;
	public static float multiplayerGameStartTime;
	/// <summary>
	/// Seconds since multiplayerGameStartTime, on the Time.time clock. Recorded events are stamped
	/// with this value, and the opponent's events are replayed when their stamp is at or below it.
	/// </summary>
	public static float multiplayerGameTime {
		get { return Time.time - multiplayerGameStartTime; }
	}
	public static float multiplayerSelfFinishTime;
	public static float multiplayerOpponentFinishTime;
	/// <summary>
	/// Real time (realtimeSinceStartup) at which this player crossed the finish line.
	/// requestMultiplayerRematch measures its 10-second window from this value.
	/// </summary>
	public static float multiplayerRealFinishTime;
	private TaskAfterSignIn taskAfterSignIn = TaskAfterSignIn.NONE;

	//slow motion
	public static float slowmotionTimeLeft = 1.5f;
	/// <summary>
	/// Seconds of boost left. The initial 40 only holds until resetProperties fills both this and
	/// nitroTotalTime from the car's upgradedNitro value.
	/// </summary>
	public static float nitroTimeLeft = 40;

	public static float slowmotionTotalTime = 1.5f;
	public static float nitroTotalTime = 40;

	//score multipliers
	public static int selfScoreMultiplier = 1;
	public static int opponentScoreMultiplier = 1;
	/// <summary>
	/// The highest self multiplier reached in the current run.
	/// </summary>
	public static int maxScoreMultiplier = 1;
	/// <summary>
	/// Gates all record* methods. Start turns it on. Update turns it off for the rest of the race
	/// once a replayed opponent crash hits an AI car within 10 units, so no further events from
	/// this player are recorded after that.
	/// </summary>
	public static bool isRecording = true;

	public static List<float> multiplayerDataCar = new List<float> ();
	/// <summary>
	/// Events from this player, stamped with multiplayerGameTime. Start replaces the list on each
	/// scene load.
	/// </summary>
	public static List<IngameData> multiplayerDataEvents = new List<IngameData> ();
	/// <summary>
	/// One-slot buffer holding the next opponent event. Update fills it only when it is empty and
	/// clears it after applying the event, so at most one event is applied per frame.
	/// </summary>
	public static IngameData nextIngameData;

	public static float finalWrongLaneDuration = 0;
	public static float finalHighspeedDuration = 0;
	public static float finalScore = 0;
	public static int finalXP = 0;
	/// <summary>
	/// realtimeSinceStartup taken when a multiplayer game went to the background. It stays 0 until
	/// the first such pause.
	/// </summary>
	private static float timePaused = 0;
	private static int finalNearPassCount = 0;
	public static bool isBrakeUsed = false;
	public static bool isNitroUsed = false;
	public static float elapsedTimeFromStartGame = 0;
	public static int nearPassBusCount = 0;
	public static int nearPassPoliceCount = 0;
	public static int nearPassCountInWrongLane = 0;
	public static float timeAttackLeftTime = 60;
	public static float timeAttackDuration = 60;
	private static GameController _instance;
	/// <summary>
	/// Looks the component up once and caches it. Unity's overloaded == reports a destroyed object
	/// as null, so after a scene reload the next access looks the component up again.
	/// </summary>
	public static GameController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GameController> ();
			}

			return _instance;
		}
	}

	/// <summary>
	/// With both limits at 1, the extra-life offer in playerMadeCrash appears only while neither a
	/// ticket continue nor a watch continue has been used in the run. resetProperties clears both
	/// counts.
	/// </summary>
	public static int ticketContinueLimit = 1;
	public static int ticketContinueCount = 0;
	public static int watchContinueLimit = 1;
	public static int watchContinueCount = 0;

	/// <summary>
	/// Non-null while the connection-lost countdown is running. This stops a second countdown from
	/// starting and lets hideConnectionLost cancel the running one.
	/// </summary>
	private static IEnumerator connectionLostEnumerator;
	public GameObject connectionLostLabel;

	/// <summary>
	/// rematchEnumerator holds this player's own rematch request; ShouldOpponentAskRematch checks
	/// it and gives up while it is set. opponentRematchEnumerator holds the reply to an offer from
	/// the opponent.
	/// </summary>
	private static IEnumerator rematchEnumerator;
	private static IEnumerator opponentRematchEnumerator;

	// Freemode properties
	public float freeModeDensity = -1;
	public float freeModeSpeed = -1;

	/// <summary>
	/// Caches the singleton controllers. levelController, trafficController and
	/// multiplayerTrafficController are filled in Start, while multiplayerUIController is never
	/// assigned by this class and must be set on the component.
	/// </summary>
	void Awake ()
	{
		inGameController = InGameController.instance;
		gameOverController = GameOverController.instance;
		cameraController = CameraController.instance;
		soundController = SoundController.instance;
		extraTimeController = ExtraTimeController.instance;
		extraLifeUIController = ExtraLifeUIController.instance;
		MenuController.menuState = MenuState.INGAME;
	}

	void OnEnable ()
	{
		// While this controller is enabled, physics steps run only once every 10 seconds of game
		// time. OnDisable puts back the 0.02 step.
		Time.fixedDeltaTime = 10;
		// The input and tutorial events are static. Every subscription here is removed in
		// OnDisable, so a destroyed controller does not keep receiving calls after the scene
		// changes.
		InputController.nitroPressed += nitroPressed;
		InputController.nitroReleased += nitroReleased;
		InputController.brakeButtonPressed += brakePressed;
		InputController.brakeButtonReleased += brakeReleased;
		InputController.pausePressed += pauseButtonClicked;
		InputController.resumePressed += resumeButtonClicked;
		InputController.settingsPressed += settingsButtonClicked;
		InputController.restartPressed += restartButtonClicked;
		InputController.homePressed += homeButtonClicked;
		InputController.highScoresPressed += highScoresClicked;
		InGameController.screenTimerEnded += screenTimerEnded;
		TutorialController.tutorialEnded += tutorialEnded;
		TutorialController.slowMotionTutorialEnded += slowMotionTutorialEnded;
		TutorialController.nitroTutorialEnded += nitroTutorialEnded;
		TutorialController.highSpeedTutorialEnded += highSpeedTutorialEnded;
		GarnodorManager.authenticationSucceededEvent += authenticationSucceeded;
		GarnodorManager.connectivityChangedEvent += connectivityChanged;
	}

	void OnDisable ()
	{
		Time.fixedDeltaTime = 0.02f;
		InputController.nitroPressed -= nitroPressed;
		InputController.nitroReleased -= nitroReleased;
		InputController.brakeButtonPressed -= brakePressed;
		InputController.brakeButtonReleased -= brakeReleased;
		InputController.pausePressed -= pauseButtonClicked;
		InputController.resumePressed -= resumeButtonClicked;
		InputController.settingsPressed -= settingsButtonClicked;
		InputController.restartPressed -= restartButtonClicked;
		InputController.homePressed -= homeButtonClicked;
		InputController.highScoresPressed -= highScoresClicked;
		InGameController.screenTimerEnded -= screenTimerEnded;
		TutorialController.tutorialEnded -= tutorialEnded;
		TutorialController.slowMotionTutorialEnded -= slowMotionTutorialEnded;
		TutorialController.nitroTutorialEnded -= nitroTutorialEnded;
		TutorialController.highSpeedTutorialEnded -= highSpeedTutorialEnded;
		GarnodorManager.authenticationSucceededEvent -= authenticationSucceeded;
		GarnodorManager.connectivityChangedEvent -= connectivityChanged;
	}

	/// <summary>
	/// In multiplayer, going to the background records the real time. Coming back after more than 3
	/// seconds ends the game as a disconnect. Otherwise the start time is moved back by the time
	/// spent away, so multiplayerGameTime grows by that amount: being away 2 seconds with a start
	/// of 5 gives a start of 3. In other modes, going to the background during a live race opens
	/// the pause screen unless the extra-life panel is open.
	/// </summary>
	void OnApplicationPause (bool isClosed)
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			// After the race is over, background and foreground changes are ignored.
			if (ApplicationController.gameType == GameType.MULTIPLAYER && gameStatus == GameStatus.GAMEOVER) {
				return;
			}
			else if (isClosed) {
				timePaused = Time.realtimeSinceStartup;
			}
			else if (timePaused > 0 && Time.realtimeSinceStartup - timePaused > 3.0f) {
				endMultiplayerGameWithDisconnect ();
			}
			else {
				multiplayerGameStartTime -= Time.realtimeSinceStartup - timePaused;
			}
		}
		else if (isClosed && gameStatus == GameStatus.INGAME && !ExtraLifeUIController.isOpen) {
			pauseButtonClicked ();
		}
	}

	/// <summary>
	/// Runs the action chosen before sign-in, then clears it so that later sign-ins do nothing
	/// extra.
	/// </summary>
	void authenticationSucceeded (string userId)
	{
		switch (taskAfterSignIn) {
			case TaskAfterSignIn.DISPLAYLEADERBOARDS:
				GarnodorTools.PGS.ShowLeaderboards ();
				break;
		}

		taskAfterSignIn = TaskAfterSignIn.NONE;
	}

	/// <summary>
	/// Only matters in multiplayer. Losing the connection starts a 4-second countdown that ends the
	/// game, and reconnecting within that time cancels it.
	/// </summary>
	void connectivityChanged (bool nowConnected)
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			if (nowConnected) {
				hideConnectionLost ();
			}
			else {
				displayConnectionLostAndEndGame ();
			}
		}
	}

	/// <summary>
	/// Reuses the single crash particle created in Start. Parenting it to the crashing car while
	/// keeping its world position makes it follow that car, and Stop followed by Play restarts the
	/// effect even if it is still playing.
	/// </summary>
	public void playCrashParticleAtPos (Vector3 position, bool isSelf)
	{
		crashParticleGO.transform.position = position;
		crashParticle.transform.SetParent (isSelf ? carController.transform : opponentController.transform, true);
		crashParticle.Stop (true);
		crashParticle.Play (true);
	}

	/// <summary>
	/// Order matters: the car must exist before resetProperties reads its carData, and
	/// resetProperties must run before carReady starts the race.
	/// </summary>
	void Start ()
	{
		crashParticleGO = Instantiate (Resources.Load ("Particles/crashParticle") as GameObject) as GameObject;
		crashParticle = crashParticleGO.GetComponent<ParticleSystem> ();
		gameStatus = GameStatus.STARTING;
		isRecording = true;
		multiplayerDataCar = new List<float> ();
		multiplayerDataEvents = new List<IngameData> ();

		string levelPath;
		// The low-detail variant is loaded only when qualityLevel is 0 and the level is not
		// winter. A level X then loads "Theme/XLow".
		if (DataController.instance.qualityLevel > 0 || ApplicationController.selectedLevel.Equals ("winter"))
			levelPath = "Theme/" + ApplicationController.selectedLevel;
		else
			levelPath = "Theme/" + ApplicationController.selectedLevel + "Low";

		GameObject level = Instantiate (Resources.Load (levelPath) as GameObject) as GameObject;
		levelController = level.GetComponent<LevelController> ();

		// Only one of the two traffic fields is set and the other stays null, which is why
		// tutorialEnded checks trafficController for null.
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			GameObject traffic = Instantiate(Resources.Load("General/MultiPlayerTrafficController") as GameObject) as GameObject;
			multiplayerTrafficController = traffic.GetComponent<MultiPlayerTrafficController>();
		}
		else {
			GameObject traffic = Instantiate (Resources.Load ("General/TrafficControllerLow") as GameObject) as GameObject;
			trafficController = traffic.GetComponent<TrafficController> ();
		}

		carController = CarController.InstantiatePlayer (ApplicationController.selectedCar);

		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			// The finish line goes at z = TargetDistance * 1000, which is the same threshold
			// Update checks. A TargetDistance of 2 puts it at z 2000.
			if (MultiplayerConnection.SelectedRoomType.TargetDistance > 0) {
				var finish = Instantiate(finishLinePrefab) as GameObject;
				finish.transform.position = new Vector3 (0, 0.02f, MultiplayerConnection.SelectedRoomType.TargetDistance * 1000);
			}

			opponentController = CarController.InstantiateOpponent (MultiplayerConnection.OpponentCarData.CarModel,
			                                                        MultiplayerConnection.OpponentCarData.ColorID,
			                                                        MultiplayerConnection.OpponentCarData.DecalID,
			                                                        MultiplayerConnection.OpponentCarData.TireID,
			                                                        string.Empty);
			// Player 1 is always placed at +1.75 and the other player at -1.75. Each device
			// therefore shows the same layout, with itself and the opponent mirrored.
			if (MultiplayerConnection.GameData.IsPlayer1) {
				carController.transform.position = new Vector3 (1.75f, 0, 0);
				opponentController.transform.position = new Vector3 (-1.75f, 0, 0);
			}
			else {
				carController.transform.position = new Vector3 (-1.75f, 0, 0);
				opponentController.transform.position = new Vector3 (1.75f, 0, 0);
			}
		}
		else {
			carController.transform.position = Vector3.zero;
		}

		// The extra-time object is deactivated outside time attack. carReady still sets the
		// component's enabled flag, but a component on an inactive GameObject does not update.
		if (ApplicationController.gameType != GameType.TIME_ATTACK) {
			ExtraTimeController.instance.gameObject.SetActive (false);
		}

		// Compiles all shader variants before the race rather than when they are first drawn.
		Shader.WarmupAllShaders ();
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			GarnodorTools.Analytics.LogScreen ("MULTIPLAYER GAME - " + MultiplayerConnection.SelectedRoomType.Name);
		}
		else {
			GarnodorTools.Analytics.LogScreen (ApplicationController.gameType.ToString () + " - " +
			ApplicationController.laneType.ToString () + " - " +
			ApplicationController.selectedLevel);
		}

		UpdateMissionBar ();

		resetProperties ();

		carReady ();
	}

	/// <summary>
	/// Called from Start and from resetProperties. When there is no current mission, the bar is
	/// left as it was.
	/// </summary>
	public void UpdateMissionBar ()
	{
		MissionsController.Mission mission = MissionsController.instance.GetCurrentMission ();
		if (mission != null) {
			inGameController.SetCurrentMissionsTitle (mission.title);
			inGameController.SetCurrentMissionsIcon ("iconRocket");
		}
	}

	/// <summary>
	/// Called by the free-mode settings panel. Density is scaled to the AI car count: 0.5 × 14
	/// rounds to 7. If the panel was opened from the pause screen, the run restarts through
	/// playAgain; otherwise this is the first run, and only the countdown starts.
	/// </summary>
	public void freeModeSettingsCompleted (float speed, float density)
	{
		Time.timeScale = 1;
		freeModeSpeed = speed;
		freeModeDensity = density;
		instance.trafficController.maxAICount = Mathf.RoundToInt (instance.freeModeDensity * 14);
		instance.trafficController.enabled = true;
		if (gameStatus == GameStatus.PAUSED) {
			gameStatus = GameStatus.STARTING;
			playAgain ();
		}
		else {
			instance.inGameController.startTimer ();
		}
	}

	/// <summary>
	/// Enables the scene controllers, then chooses how the race begins. Free ride freezes time
	/// until settings are chosen. The first tilt-control game freezes time for the controls
	/// tutorial. All other cases enable traffic and start the countdown.
	/// </summary>
	public void carReady ()
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			opponentController.enabled = true;
			multiplayerUIController.enabled = true;
		}
		carController.enabled = true;
		inGameController.enabled = true;
		levelController.enabled = true;
		cameraController.enabled = true;
		gameOverController.enabled = true;
		soundController.enabled = true;
		extraTimeController.enabled = true;
		LoadingController.hide ();

		switch (ApplicationController.gameType) {
			case GameType.FREE_RIDE:
				Time.timeScale = 0;
				FreeModeSettingsController.display ();
				break;
			default:
				// Set for every mode except free ride. multiplayerGameTime starts counting from
				// here, before the countdown.
				multiplayerGameStartTime = Time.time;
				// On this path traffic stays disabled and the tutorial flags are not set.
				// tutorialEnded enables traffic and starts the countdown once the player closes
				// the tutorial.
				if (ApplicationController.gameType != GameType.MULTIPLAYER &&
				    InputController.instance.controlMode == ControlMode.TILT &&
				    DataController.instance.shouldDisplayTutorialForControls) {
					Time.timeScale = 0;
					TutorialController.displayControls ();
				}
				else {
					if (ApplicationController.gameType == GameType.MULTIPLAYER) {
						multiplayerTrafficController.enabled = true;
						// Multiplayer never shows the high-speed or nitro tutorials, because both
						// of them freeze time mid-race.
						willDisplayTutorialForHighSpeed = false;
						willDisplayTutorialForNitro = false;
					}
					else {
						trafficController.enabled = true;
						if (DataController.instance.shouldDisplayTutorialForHighSpeed) {
							willDisplayTutorialForHighSpeed = true;
						}
						if (DataController.instance.shouldDisplayTutorialForNitro) {
							willDisplayTutorialForNitro = true;
						}
					}

					instance.inGameController.startTimer ();
				}
				break;
		}
	}

	/// <summary>
	/// Ends the controls tutorial: it restores time, enables the single-player traffic and starts
	/// the countdown.
	/// </summary>
	public void tutorialEnded ()
	{
		Time.timeScale = 1;
		if (instance.trafficController != null)
			instance.trafficController.enabled = true;
		instance.inGameController.startTimer ();
	}

	/// <summary>
	/// The time scale stays at the 0 set when the tutorial opened. screenTimerEnded restores it
	/// once the countdown ends.
	/// </summary>
	public void slowMotionTutorialEnded ()
	{
		instance.inGameController.startTimer ();
	}

	public void nitroTutorialEnded ()
	{
		instance.inGameController.startTimer ();
	}

	public void highSpeedTutorialEnded ()
	{
		instance.inGameController.startTimer ();
	}

	/// <summary>
	/// The race proceeds even when the multiplayer connection is down; the connection-lost
	/// countdown then ends it later. If slow motion is still active, the time scale returns to 0.25
	/// rather than 1.
	/// </summary>
	public void screenTimerEnded ()
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER && !MultiplayerConnection.isConnected)
			displayConnectionLostAndEndGame ();

		GameStatus prevGameStatus = gameStatus;
		gameStatus = GameStatus.INGAME;
		Time.timeScale = isSlowMotionActive ? 0.25f : 1;
		// A countdown that follows a pause or a tutorial shown mid-race resumes the race. Only a
		// countdown from STARTING is a fresh start, and only a fresh start resets the time-attack
		// clock.
		if (prevGameStatus != GameStatus.STARTING) {
			if (gameResumed != null)
				gameResumed.Invoke ();
		}
		else {
			if (ApplicationController.gameType == GameType.TIME_ATTACK) {
				timeAttackStartTime = Time.time;
				timeAttackLeftTime = timeAttackDuration;
			}
			if (gameStarted != null)
				gameStarted.Invoke ();
		}
	}

	public static string getTimeLeft ()
	{
		// Mathf.RoundToInt rounds halves to the even number: 9.6 gives "10", and 10.5 gives "10".
		return Mathf.RoundToInt (timeAttackLeftTime).ToString ();
	}

	/// <summary>
	/// Single-player restart; it uses trafficController, which is null in multiplayer. It leaves
	/// the status at STARTING. When the countdown ends, screenTimerEnded therefore raises
	/// gameStarted and resets the time-attack clock a second time.
	/// </summary>
	public static void playAgain ()
	{
		resetProperties ();
		carController.resetCar ();
		instance.inGameController.displayUI ();
		instance.levelController.resetLevel ();
		instance.cameraController.resetCamera ();
		instance.extraTimeController.resetExtraTimes ();
		instance.trafficController.resetTraffic ();
		if (ApplicationController.gameType == GameType.TIME_ATTACK) {
			timeAttackLeftTime = timeAttackDuration;
			timeAttackStartTime = Time.time;
		}

		if (gameRestarted != null)
			gameRestarted.Invoke ();

		InGameController.instance.startTimer ();
		Time.timeScale = 1;
		GarnodorTools.Analytics.LogScreen (ApplicationController.gameType.ToString () + " - " +
		ApplicationController.laneType.ToString () + " - " +
		ApplicationController.selectedLevel);
	}

	/// <summary>
	/// Resets the run's counters and the car only; the level, traffic and camera stay as they are.
	/// </summary>
	public static void ResetCar ()
	{
		resetProperties ();
		carController.resetCar ();
	}

	/// <summary>
	/// Per-run reset, called from Start, playAgain and ResetCar. Every call also adds one to
	/// gamePlayCount. It reads carController, so the player car must exist first.
	/// </summary>
	public static void resetProperties ()
	{
		gameStatus = GameStatus.STARTING;
		InputController.isGasPressed = false;
		InputController.isBrakePressed = false;

		instance.UpdateMissionBar ();
		InGameController.instance.ShowMissionStats (false);
		if (instance.isMissionFinished) {
			instance.isMissionFinished = false;
		}

		carController.carStatus = CarStatus.NORMAL;
		selfScore = 0f;
		finalNearPassCount = 0;
		finalHighspeedDuration = 0;
		currentOppositeLaneDuration = 0;
		finalWrongLaneDuration = 0;
		isNitroUsed = false;
		isBrakeUsed = false;
		elapsedTimeFromStartGame = 0;
		nearPassBusCount = 0;
		nearPassPoliceCount = 0;
		nearPassCountInWrongLane = 0;
		slowmotionTimeLeft = 1.5f;
		slowmotionTotalTime = 1.5f;
		isSlowMotionActive = false;
		// Nitro capacity comes from the car's upgrade, so each run starts with a full tank.
		nitroTotalTime = carController.carData.upgradedNitro;
		nitroTimeLeft = carController.carData.upgradedNitro;
		selfScoreMultiplier = 1;
		maxScoreMultiplier = 1;
		lastSelfNearPassTime = 0;
		ticketContinueCount = 0;
		watchContinueCount = 0;
		multiplayerSelfFinishTime = 0;
		multiplayerOpponentFinishTime = 0;
		rematchEnumerator = null;
		InGameController.stopTimeAttackTimerAnimation ();

		ApplicationController.cacheInterstitial ();

		DataController.instance.gamePlayCount++;
	}

	/// <summary>
	/// Toggles slow motion. This class calls it from Update when the budget runs out and from
	/// playerMadeCrash. Strafe speed is raised to five times handling, so handling 4 gives 20
	/// during slow motion.
	/// </summary>
	private void slowmotionPressed ()
	{
		isSlowMotionActive = !isSlowMotionActive;
		if (isSlowMotionActive) {
			Time.timeScale = 0.25f;
			carController.currentStrafeSpeed = carController.cachedCarData.upgradedHandling * 5f;
			soundController.slowDownAudio ();
		}
		else {
			Time.timeScale = 1;
			carController.currentStrafeSpeed = carController.cachedCarData.upgradedHandling;
			soundController.endSlowDownAudio ();
		}
	}

	/// <summary>
	/// The used and held flags are set even when the boost cannot start. Because of that, a held
	/// button with an empty tank restarts the boost after a near pass refills it.
	/// </summary>
	private void nitroPressed ()
	{
		isNitroUsed = true;
		isNitroDown = true;
		if (isNitroActive || nitroTimeLeft <= 0) {
			return;
		}

		isNitroActive = true;
		recordNitroChanged (true);
		SoundController.instance.startNitroSound ();
		carController.turnExhaustOn ();
	}

	private void nitroReleased ()
	{
		isNitroDown = false;
		if (!isNitroActive) {
			return;
		}

		isNitroActive = false;
		recordNitroChanged (false);
		SoundController.instance.stopNitroSound ();
		carController.turnExhaustOff ();
	}

	/// <summary>
	/// Only marks that the brake was used; the mission rules read this through SetBrakeUsed.
	/// </summary>
	private void brakePressed ()
	{
		isBrakeUsed = true;
	}

	private void brakeReleased ()
	{
	}

	/// <summary>
	/// Same as a release, but isNitroDown is left alone. A button still held when the tank empties
	/// can therefore restart the boost after a refill.
	/// </summary>
	private void endNitro ()
	{
		if (!isNitroActive) {
			return;
		}

		isNitroActive = false;
		recordNitroChanged (false);
		SoundController.instance.stopNitroSound ();
		carController.turnExhaustOff ();
	}

	void Update ()
	{
		// Mission time counts outside STARTING and GAMEOVER. While paused the time scale is 0, so
		// deltaTime adds nothing.
		if (ApplicationController.gameType == GameType.MISSIONS && gameStatus != GameStatus.GAMEOVER && gameStatus != GameStatus.STARTING) {
			elapsedTimeFromStartGame += Time.deltaTime;
			if (!isMissionFinished) {
				MissionsController.Mission mission = MissionsController.instance.GetCurrentMission ();
				if (mission != null) {
					MissionsController.MissionRules missionRules = mission.GetRules ();
					missionRules.SetScore ((int)selfScore);
					missionRules.SetElapsedTime ((int)elapsedTimeFromStartGame);
					// The TimeLeft rule is in minutes. A rule value of 2 with 30.4 seconds elapsed
					// gives 120 - 30.4 = 89.6, truncated to 89. The value passed here can go
					// negative, while the HUD value below is clamped at 0.
					missionRules.SetTimeLeft ((int)((missionRules.GetRuleValue (MissionsController.RuleType.TimeLeft) * 60) - elapsedTimeFromStartGame));
					missionRules.SetNitroUsed (isNitroUsed ? 1 : 0);
					missionRules.SetBrakeUsed (isBrakeUsed ? 1 : 0);
					missionRules.SetDistance ((int)carController.transform.position.z);
					missionRules.SetWrongLaneTime ((int)getFinalWrongLaneDuration ());
					missionRules.SetTotalNearPassCount (getFinalNearPass ());
					missionRules.SetNearPassBusCount (getNearPassBusCount ());
					missionRules.SetNearPassPoliceCount (getNearPassPoliceCount ());

					// Pushes only the stats for rules this mission has to the HUD. Rule types
					// missing from the chain show nothing.
					foreach (KeyValuePair<MissionsController.RuleType, int> rule in missionRules.GetRulesArray()) {
						if (rule.Key == MissionsController.RuleType.TimeLeft) {
							int time = (int)((missionRules.GetRuleValue (MissionsController.RuleType.TimeLeft) * 60) - elapsedTimeFromStartGame);
							if (time < 0) {
								time = 0;
							}
							inGameController.SetMissionStats ("time_left", time);
						}
						else if (rule.Key == MissionsController.RuleType.TotalNearPassCount) {
							inGameController.SetMissionStats ("near_pass", getFinalNearPass ());
						}
						else if (rule.Key == MissionsController.RuleType.NearPassPoliceCount) {
							inGameController.SetMissionStats ("near_pass", getNearPassPoliceCount ());
						}
						else if (rule.Key == MissionsController.RuleType.NearPassBusCount) {
							inGameController.SetMissionStats ("near_pass", getNearPassBusCount ());
						}
						else if (rule.Key == MissionsController.RuleType.ElapsedTime) {
							inGameController.SetMissionStats ("time_left", (int)elapsedTimeFromStartGame);
						}
						else if (rule.Key == MissionsController.RuleType.WrongLaneTime) {
							inGameController.SetMissionStats ("wrong_lane_time", (int)getFinalWrongLaneDuration ());
						}
					}

					MissionsController.MissionStatus status = missionRules.GetMissionsStatus ();
					// Success goes straight to the game-over screen rather than through
					// displayGameOver. This method therefore neither raises gameEnded nor sets
					// GAMEOVER itself.
					if (status == MissionsController.MissionStatus.Finished) {
						inGameController.SetCurrentMissionsIcon ("iconCheck");
						DataController.instance.currentMissionId++;
						isMissionFinished = true;
						MenuSoundController.instance.playFromPool (AudioType.AUDIENCE_WIN);
						GarnodorTools.Analytics.LogEvent ("GameOver", "mission" + mission.id, "Finished");
						prepareFinalValues ();
						GameOverController.instance.displayGameOverScreen (true);
					}
					else if (status == MissionsController.MissionStatus.Failed) {
						isMissionFinished = true;
						prepareFinalValues ();
						displayGameOver ();
						GarnodorTools.Analytics.LogEvent ("GameOver", "mission" + mission.id, "Failed");
					}
				}
			}
		}
		// When the clock reaches 0, the run ends as a crash followed by game over. Otherwise the
		// clock counts down in game seconds, or grows during extra time by speed/25 per second: at
		// speed 100 over 0.02 s it gains 0.08 s.
		if (ApplicationController.gameType == GameType.TIME_ATTACK && gameStatus != GameStatus.GAMEOVER && gameStatus != GameStatus.STARTING) {
			if (timeAttackLeftTime <= 0) {
				soundController.fadeOutCarEngineVolume ();
				timeAttackTotalDuration = Time.time - timeAttackStartTime;
				prepareFinalValues ();
				carController.carStatus = CarStatus.CRASHED;
				displayGameOver ();
			}
			else {
				if (isInExtraTime) {
					timeAttackLeftTime += Time.deltaTime * carController.currentSpeed / 25;
				}
				else {
					timeAttackLeftTime -= Time.deltaTime;
				}

				// The warning animation starts below 11 seconds and stops above 11; at exactly 11
				// neither branch runs.
				if (timeAttackLeftTime < 11 && InGameController.timeAttackTimerAnimationEnumerator == null) {
					InGameController.startTimeAttackTimerAnimation ();
				}
				else if (timeAttackLeftTime > 11 && InGameController.timeAttackTimerAnimationEnumerator != null) {
					InGameController.stopTimeAttackTimerAnimation ();
				}
			}
		}

		if (selfScoreMultiplier > 1 && nearPassMaximumDuration + lastSelfNearPassTime < Time.time) {
			selfScoreMultiplier = 1;
		}

		if (opponentScoreMultiplier > 1 && nearPassMaximumDuration + lastOpponentNearPassTime < Time.time) {
			opponentScoreMultiplier = 1;
		}

		// deltaTime is scaled, so at a time scale of 0.25 the 1.5-second budget lasts 6 real
		// seconds. Recharge is 0.05 per second, so an empty budget takes 30 game seconds to
		// refill.
		if (isSlowMotionActive) {
			slowmotionTimeLeft -= Time.deltaTime;
			if (slowmotionTimeLeft <= 0) {
				slowmotionPressed ();
			}
		}
		else {
			if (slowmotionTimeLeft < slowmotionTotalTime) {
				slowmotionTimeLeft = Mathf.Min (slowmotionTotalTime, slowmotionTimeLeft + Time.deltaTime * 0.05f);
			}
		}

		// The tank drains one second per game second, and endNitro stops the boost when it is
		// empty.
		if (isNitroActive) {
			nitroTimeLeft -= Time.deltaTime;
			if (nitroTimeLeft <= 0) {
				endNitro ();
			}
		}

		// The first time speed goes over 100, time is frozen and the high-speed tutorial is shown;
		// the flag is cleared so it shows once.
		if (willDisplayTutorialForHighSpeed && carController.currentSpeed > 100f) {
			willDisplayTutorialForHighSpeed = false;
			Time.timeScale = 0;
			TutorialController.displayHighSpeed ();
		}

		if (ApplicationController.gameType != GameType.FREE_RIDE && gameStatus == GameStatus.INGAME) {
			if (carController.currentSpeed >= 100f) {
				currentHighSpeedDuration += Time.deltaTime;
			}
			else {
				currentHighSpeedDuration = 0f;
			}
		}

		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			// Self targetditance check
			if (gameStatus == GameStatus.INGAME || gameStatus == GameStatus.STARTING) {
				// Runs during STARTING too. After the finish, the status becomes GAMEOVER, so this
				// block runs once. DisplayEndingAnimation gets true when the opponent has not yet
				// passed the line. If the opponent has already finished, a rematch offer may
				// follow.
				if (carController.getPosition ().z > MultiplayerConnection.SelectedRoomType.TargetDistance * 1000) {
					recordTargetFinished ();

					MultiplayerConnection.GameData.SelfFinished = true;
					inGameController.hideUI ();
					cameraController.displayFlagAnimation ();
					multiplayerRealFinishTime = Time.realtimeSinceStartup;
					multiplayerUIController.DisplayEndingAnimation (!(opponentController.getPosition ().z > MultiplayerConnection.SelectedRoomType.TargetDistance * 1000));
					soundController.fadeOutCarEngineVolume ();
					gameStatus = GameStatus.GAMEOVER;

					if (multiplayerOpponentFinishTime > 0) {
						StartCoroutine(ShouldOpponentAskRematch());
					}
				}
			}

			// Difference in time checking part
			if (MultiplayerConnection.GameData.MultiplayerData.HasIngameDataLeft && nextIngameData == null) {
				nextIngameData = MultiplayerConnection.GameData.MultiplayerData.GetNextIngameData ();
			}

			// An event is applied only once multiplayerGameTime reaches its stamp, so the
			// opponent's race plays back on the same clock as this one.
			if (nextIngameData != null && nextIngameData.Time <= multiplayerGameTime) {
					if (nextIngameData.DataType == 1) { // Crash data
						IngameDataCrash nextData = (IngameDataCrash)nextIngameData;
						
						if (nextData.CarCrashed) {
							// An opponent car crash is shown when it involved no AI car, or when
							// the AI car has not already crashed locally. It is shown as a
							// particle on the side that was hit: RIGHT adds halfWidth along x,
							// LEFT subtracts it, and any other type uses the front at halfLength.
							if (nextData.AIIndex < 0 || !multiplayerTrafficController.aiControllers [nextData.AIIndex].isCrashed) {
								opponentController.carStatus = CarStatus.CRASHED;
								opponentController.Invoke ("makeInvulnerable", 1);

								if (nextData.CollisionType == CollisionType.RIGHT) {
									playCrashParticleAtPos (opponentController.transform.position + opponentController.halfWidth * Vector3.right, false);
								}
								else if (nextData.CollisionType == CollisionType.LEFT) {
									playCrashParticleAtPos (opponentController.transform.position - opponentController.halfWidth * Vector3.right, false);
								}
								else {
									playCrashParticleAtPos (opponentController.transform.position + opponentController.halfLength * Vector3.forward, false);
								}
							}
						}
						
						// The AI car crash is replayed only when that AI car is within 10 units
						// along z of the opponent's car. A BACK hit also gives the AI car the
						// opponent's speed.
						if (nextData.AIIndex >= 0) {
							if (Mathf.Abs (multiplayerTrafficController.aiControllers [nextData.AIIndex].aiTransform.position.z - opponentController.transform.position.z) < 10) {
								isRecording = false;

								if (nextData.CollisionType == CollisionType.BACK) {
									multiplayerTrafficController.aiControllers [nextData.AIIndex].speed = opponentController.currentSpeed;
								}
								
								multiplayerTrafficController.aiControllers [nextData.AIIndex].isCrashed = true;
								multiplayerTrafficController.aiControllers [nextData.AIIndex].isColliderEnabled = false;
								multiplayerTrafficController.aiControllers [nextData.AIIndex].switchStops (true);
							}
						}

						nextIngameData = null;
					}
					else if (nextIngameData.DataType == 2) { // Multiplier data
						IngameDataMultiplierChanged nextData = (IngameDataMultiplierChanged)nextIngameData;
						// Takes the opponent's new multiplier and restarts the decay window
						// locally, so Update resets it after 4 seconds without another event.
						opponentScoreMultiplier = nextData.Multiplier;
						lastOpponentNearPassTime = Time.time;
						nextIngameData = null;
					}
					else if (nextIngameData.DataType == 3) { // Finished?
						multiplayerOpponentFinishTime = multiplayerGameTime;
						if (gameStatus != GameStatus.INGAME) {
							multiplayerUIController.UpdateOpponentFinishTime();
							StartCoroutine(ShouldOpponentAskRematch());
						}
						nextIngameData = null;
					}
					else if (nextIngameData.DataType == 4) { // Nitro held on
						IngameDataNitroChanged nextData = (IngameDataNitroChanged)nextIngameData;
						if (nextData.isOn) {
							opponentController.turnExhaustOn ();
						}
						else {
							opponentController.turnExhaustOff ();
						}
						nextIngameData = null;
					}
			}
		}
	}

	/// <summary>
	/// Fraction of the multiplier window left. With multiplier 2, a last near pass at 10 and now at
	/// 11, it gives (4 + 10 - 11) / 4 = 0.75. With no multiplier it reports a full window of 1.
	/// </summary>
	public static float getSelfScoreMultiplierTimeLeftPercent ()
	{
		if (selfScoreMultiplier == 1) {
			return 1;
		}
		else {
			return (nearPassMaximumDuration + lastSelfNearPassTime - Time.time) / nearPassMaximumDuration;
		}
	}

	public static float getOpponentScoreMultiplierTimeLeftPercent ()
	{
		if (opponentScoreMultiplier == 1) {
			return 1;
		}
		else {
			return (nearPassMaximumDuration + lastOpponentNearPassTime - Time.time) / nearPassMaximumDuration;
		}
	}

	/// <summary>
	/// The AI index stays -1 when no AI car was involved; the replay code checks for a negative
	/// index.
	/// </summary>
	public void recordCrash (CollisionType collisionType, AIController aiController, bool carCrashed)
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER && isRecording) {
			int aiIndex = -1;
			if (aiController != null) {
				aiIndex = aiController.multiplayerIndex;
			}

			multiplayerDataEvents.Add (new IngameDataCrash (multiplayerGameTime, aiIndex, collisionType, carCrashed));
		}
	}

	/// <summary>
	/// Called after the multiplier was raised, so the new value is recorded and the replay sets the
	/// opponent's multiplier to it.
	/// </summary>
	public void recordMultiplierChange ()
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER && isRecording) {
			multiplayerDataEvents.Add (new IngameDataMultiplierChanged (multiplayerGameTime, selfScoreMultiplier));
		}
	}

	/// <summary>
	/// The finish time is stored even when recording is off, because the rematch checks compare it
	/// with the opponent's finish time.
	/// </summary>
	public void recordTargetFinished ()
	{
		multiplayerSelfFinishTime = multiplayerGameTime;
		if (ApplicationController.gameType == GameType.MULTIPLAYER && isRecording) {
			multiplayerDataEvents.Add (new IngameDataFinished (multiplayerGameTime));
		}
	}

	public void recordNitroChanged (bool isOn)
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER && isRecording) {
			multiplayerDataEvents.Add (new IngameDataNitroChanged (multiplayerGameTime, isOn));
		}
	}

	/// <summary>
	/// Spends a ticket and revives the car. Raising the count ends further continue offers for this
	/// run.
	/// </summary>
	public void playerContinuesWithTicket ()
	{
		ticketContinueCount++;
		DataController.instance.tickets--;
		carController.realignCar ();
	}

	public void playerContinuesWithWatchAndEarn ()
	{
		watchContinueCount++;
		carController.realignCar ();
	}

	/// <summary>
	/// Takes the final values now and shows game over 1 second later; Invoke waits in scaled time.
	/// </summary>
	public void playerDoesntContinueWithTicket ()
	{
		prepareFinalValues ();
		Invoke ("displayGameOver", 1);
	}

	/// <summary>
	/// Stops slow motion and nitro, then marks the crash. With an extra life, or in free ride or
	/// multiplayer, the car is revived after 1 second, and an extra life is used up. Otherwise a
	/// continue is offered while both limits allow it, and the game ends when they don't.
	/// </summary>
	public void playerMadeCrash (CollisionType collisionType)
	{
		if (isSlowMotionActive) {
			slowmotionPressed ();
		}
		endNitro ();
		lastCrashTime = Time.time;
		carController.carStatus = CarStatus.CRASHED;
		if (carController.hasExtraLife || ApplicationController.gameType == GameType.FREE_RIDE || ApplicationController.gameType == GameType.MULTIPLAYER) {
			carController.hasExtraLife = false;
			carController.Invoke ("realignCar", 1);
		}
		else if (ticketContinueCount < ticketContinueLimit && watchContinueCount < watchContinueLimit) {
			extraLifeUIController.display ();
		}
		else {
			playerDoesntContinueWithTicket ();
		}
	}

	/// <summary>
	/// Takes the final values first, then freezes time.
	/// </summary>
	public void pauseButtonClicked ()
	{
		prepareFinalValues ();
		Time.timeScale = 0;
		gameStatus = GameStatus.PAUSED;
		PauseController.instance.display ();
		if (gamePaused != null)
			gamePaused.Invoke ();
	}

	/// <summary>
	/// Leaves the status and time scale as they are. When the countdown ends, screenTimerEnded sees
	/// PAUSED, restores time and raises gameResumed.
	/// </summary>
	public void resumeButtonClicked ()
	{
		InGameController.instance.startTimer ();
		PauseController.instance.hide ();
	}

	void settingsButtonClicked ()
	{
		SettingsController.display ();
	}

	/// <summary>
	/// Only one countdown runs at a time.
	/// </summary>
	void displayConnectionLostAndEndGame ()
	{
		if (connectionLostEnumerator != null) {
			return;
		}

		connectionLostEnumerator = displayConnectionLostAndEndGameEnumerator ();
		StartCoroutine (connectionLostEnumerator);
	}

	void hideConnectionLost ()
	{
		if (connectionLostEnumerator == null) {
			return;
		}

		StopCoroutine (connectionLostEnumerator);
		connectionLostLabel.SetActive (false);
		connectionLostEnumerator = null;
	}

	/// <summary>
	/// Shows the label for 4 seconds, clears the handle, then ends the game.
	/// </summary>
	IEnumerator displayConnectionLostAndEndGameEnumerator ()
	{
		connectionLostLabel.SetActive (true);
		yield return new WaitForSeconds (4f);
		connectionLostLabel.SetActive (false);
		connectionLostEnumerator = null;
		endMultiplayerGameWithDisconnect ();
	}

	/// <summary>
	/// Freezes time and offers a single OK button that leads to the main menu.
	/// </summary>
	void endMultiplayerGameWithDisconnect ()
	{
		gameStatus = GameStatus.GAMEOVER;
		Time.timeScale = 0;
		PopupController.display (ScriptLocalization.connectionlost, ScriptLocalization.youaredisconnected);
		PopupController.addButton (ScriptLocalization.ok, homeButtonClicked, PopupButtonColor.YELLOW);
	}

	/// <summary>
	/// Without enough coins for the bet, the player is offered the store through the main menu.
	/// Within 10 real seconds of this player's finish, the opponent is asked, and the bet is taken
	/// only if they accept: a finish at 200 with a request at 207 gives 197 &lt; 200, so the
	/// opponent is asked. Later requests are treated as rejected.
	/// </summary>
	void requestMultiplayerRematch ()
	{
		if (DataController.instance.coins < MultiplayerConnection.SelectedRoomType.Bet) {
			PopupController.display (ScriptLocalization.warning, ScriptLocalization.notenoughcoinsforroom);
			PopupController.addButton (ScriptLocalization.no, null, PopupButtonColor.GRAY);
			PopupController.addButton (ScriptLocalization.yes, delegate {
				ApplicationController.shouldForwardToStore = true;
				LoadingController.display ();
				Application.LoadLevel ("mainmenu");
			}, PopupButtonColor.YELLOW);
		}
		else if (Time.realtimeSinceStartup - 10 < multiplayerRealFinishTime) {
			waitingOpponentGO.SetActive(true);
			rematchEnumerator = MultiplayerConnection.Instance.RematchOpponent ((bool isSuccess, GameData GameData) => {
				waitingOpponentGO.SetActive(false);
				if (isSuccess) {
					DataController.instance.removeCoins (MultiplayerConnection.SelectedRoomType.Bet, DataController.CoinTransactionType.MULTIPLAYERBET);
					LoadingController.display ();
					Application.LoadLevel ("game");
				}
				else {
					PopupController.display (ScriptLocalization.warning, ScriptLocalization.opponentrejected);
					PopupController.addButton (ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
				}
			});

			StartCoroutine (rematchEnumerator);
		}
		else {
			PopupController.display (ScriptLocalization.warning, ScriptLocalization.opponentrejected);
			PopupController.addButton (ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
		}
	}

	/// <summary>
	/// After a random wait of 2 to 4 game seconds, the offer is skipped if this player already
	/// asked for a rematch. It is shown only if the opponent finished, the two finish times are
	/// within rematchMaxDiff, and a roll of 0 to 100 falls below rematchPercent.
	/// </summary>
	IEnumerator ShouldOpponentAskRematch ()
	{
		yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 4f));
		if (rematchEnumerator != null) { yield break; }

		if (multiplayerOpponentFinishTime > 0 &&
			Math.Abs (multiplayerOpponentFinishTime - multiplayerSelfFinishTime) < ApplicationController.instance.syncedData.rematchMaxDiff &&
			UnityEngine.Random.Range (0f, 100f) < ApplicationController.instance.syncedData.rematchPercent) {

			PopupController.display (ScriptLocalization.rematch, ScriptLocalization.rematchoffer.Replace ("%1", MultiplayerConnection.GameData.Opponent.Name));
			PopupController.addButton (ScriptLocalization.no, null, PopupButtonColor.GRAY);
			PopupController.addButton (ScriptLocalization.yes, delegate {
				// The coin check runs when the offer is accepted, so a player without enough coins
				// is sent toward the store instead.
				if (DataController.instance.coins < MultiplayerConnection.SelectedRoomType.Bet) {
					PopupController.display (ScriptLocalization.warning, ScriptLocalization.notenoughcoinsforroom);
					PopupController.addButton (ScriptLocalization.no, null, PopupButtonColor.GRAY);
					PopupController.addButton (ScriptLocalization.yes, delegate {
						ApplicationController.shouldForwardToStore = true;
						LoadingController.display ();
						Application.LoadLevel ("mainmenu");
					}, PopupButtonColor.YELLOW);
					return;
				}

				LoadingController.display();
				opponentRematchEnumerator = MultiplayerConnection.Instance.RematchOpponent ((bool isSuccess, GameData GameData) => {
					if (isSuccess) {
						DataController.instance.removeCoins (MultiplayerConnection.SelectedRoomType.Bet, DataController.CoinTransactionType.MULTIPLAYERBET);
						Application.LoadLevel ("game");
					}
					else {
						LoadingController.hide();
						PopupController.display (ScriptLocalization.error, ScriptLocalization.unknownerror);
						PopupController.addButton (ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
					}
				});

				StartCoroutine (opponentRematchEnumerator);
			}, PopupButtonColor.YELLOW);
		}
	}

	/// <summary>
	/// Cancels a pending own rematch request and hides the waiting panel.
	/// </summary>
	public void rematchCancelButtonClicked ()
	{
		waitingOpponentGO.SetActive (false);
		MultiplayerConnection.IsRematchRequested = false;
		if (rematchEnumerator != null) {
			StopCoroutine (rematchEnumerator);
			rematchEnumerator = null;
		}
	}

	/// <summary>
	/// In multiplayer, a rematch can be requested only after the opponent finished. When paused in
	/// free ride, the settings panel opens first, and freeModeSettingsCompleted then sees PAUSED
	/// and restarts. Other paused games ask for confirmation; from the game-over screen the restart
	/// is immediate.
	/// </summary>
	private void restartButtonClicked ()
	{
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			if (multiplayerOpponentFinishTime > 0) {
				requestMultiplayerRematch ();
			}
			else {
				PopupController.display (ScriptLocalization.warning, ScriptLocalization.pleasewaitopponent);
				PopupController.addButton (ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
			}
		}
		else {
			if (gameStatus == GameStatus.PAUSED) {
				if (ApplicationController.gameType == GameType.FREE_RIDE) {
					PauseController.instance.hide ();
					FreeModeSettingsController.display ();
				}
				else {
					PopupController.display (ScriptLocalization.pleaseconfirm, ScriptLocalization.areyousuretorestart);
					PopupController.addButton (ScriptLocalization.cancel, null, PopupButtonColor.GRAY);
					PopupController.addButton (ScriptLocalization.yes, delegate {
						PauseController.instance.hide();
						gameStatus = GameStatus.STARTING;
						playAgain();
					}, PopupButtonColor.YELLOW);
				}
			}
			else {
				gameOverController.hideGameOverScreen ();
				gameStatus = GameStatus.STARTING;
				playAgain ();
			}
		}
	}

	/// <summary>
	/// Time.timeScale is global and persists across scene loads, so it is reset before loading the
	/// menu. A multiplayer game that is not over is saved first, and the menu is told to open the
	/// rooms.
	/// </summary>
	private void homeButtonClicked ()
	{
		ApplicationController.hideBanner ();
		Time.timeScale = 1;
		LoadingController.display ();
		if (ApplicationController.gameType == GameType.MULTIPLAYER) {
			if (gameStatus != GameStatus.GAMEOVER) {
				MultiplayerConnection.Instance.SaveGame (null, null, false, false);
			}
			ApplicationController.shouldForwardToRooms = true;
		}
		GarnodorTools.Tools.disableConnectionMonitor ();
		Application.LoadLevel ("mainmenu");
	}

	/// <summary>
	/// Without sign-in, the leaderboard request is stored and carried out by
	/// authenticationSucceeded.
	/// </summary>
	private void highScoresClicked ()
	{
		if (GarnodorTools.PGS.IsSignedIn)
			GarnodorTools.PGS.ShowLeaderboards ();
		else {
			taskAfterSignIn = TaskAfterSignIn.DISPLAYLEADERBOARDS;
			GarnodorTools.PGS.SignIn ();
		}
	}

	/// <summary>
	/// Snapshot used by the coin and summary getters. A z of 2500 gives 2.5 km, and a score of 3000
	/// gives 3000 × 0.0033 = 9.9, truncated to 9 XP.
	/// </summary>
	private void prepareFinalValues ()
	{
		finalDistance = carController.transform.position.z / 1000;
		finalScore = selfScore;
		finalXP = (int)(selfScore * 0.0033f);
	}

	/// <summary>
	/// Also logs a mission failure unless the mission already ended through Update.
	/// </summary>
	private void displayGameOver ()
	{
		gameStatus = GameStatus.GAMEOVER;

		if (gameEnded != null)
			gameEnded.Invoke ();

		InGameController.stopTimeAttackTimerAnimation ();
		inGameController.hideUI ();

		MissionsController.Mission mission = MissionsController.instance.GetCurrentMission ();
		if (mission != null && !isMissionFinished) {
			GarnodorTools.Analytics.LogEvent ("GameOver", "mission" + mission.id, "Failed");
		}

		gameOverController.displayGameOverScreen (false);
	}

	/// <summary>
	/// With multiplier 1, the first near pass adds 100 and raises it to 2, and another within 4
	/// seconds adds 200. Free ride scores nothing, but still refreshes the timing, adds 0.5 s of
	/// nitro up to the tank size and updates the counters.
	/// </summary>
	public static void playerMadeNearPass (float direction, string carName)
	{
		lastSelfNearPassTime = Time.time;
		if (ApplicationController.gameType != GameType.FREE_RIDE) {
			InGameController.instance.playNearMissAnimation (direction, (int)(nearPassScore * selfScoreMultiplier));
			selfScore += nearPassScore * selfScoreMultiplier;
			selfScoreMultiplier++;
			instance.recordMultiplierChange ();
			maxScoreMultiplier = Mathf.Max (maxScoreMultiplier, selfScoreMultiplier);
		}
		nitroTimeLeft = Mathf.Min (nitroTimeLeft + 0.5f, nitroTotalTime);

		if (willDisplayTutorialForNitro) {
			willDisplayTutorialForNitro = false;
			Time.timeScale = 0;
			TutorialController.displayNitro ();
		}

		// A button held on an empty tank restarts the boost now that the tank has been refilled.
		if (isNitroDown && !isNitroActive) {
			instance.nitroPressed ();
		}

		finalNearPassCount++;
		// Names are matched exactly and case-sensitively, so other variants are not counted.
		if (carName == "Bus_1A" || carName == "Bus_1B") {
			nearPassBusCount++;
		}
		if (carName == "Interceptor_1A") {
			nearPassPoliceCount++;
		}
		// A direction of -1 counts as a near pass in the wrong lane.
		if (direction == -1) {
			nearPassCountInWrongLane++;
		}
	}

	public static float getFinalScore ()
	{
		return finalScore;
	}

	public static int getFinalXP ()
	{
		return finalXP;
	}

	public static float getFinalDistance ()
	{
		return finalDistance;
	}

	public static int getFinalNearPass ()
	{
		return finalNearPassCount;
	}

	public static bool getIsBrakeUsed ()
	{
		return isBrakeUsed;
	}

	public static float getElapsedTimeFromStartGame ()
	{
		return elapsedTimeFromStartGame;
	}

	public static bool getNitroUsed ()
	{
		return isNitroUsed;
	}

	public static string getFinalHighSpeed ()
	{
		// Formatted with one decimal: 3.46 becomes "3.5".
		return finalHighspeedDuration.ToString ("0.0");
	}

	public static float getFinalWrongLaneDuration ()
	{
		return finalWrongLaneDuration;
	}

	public static int getNearPassBusCount ()
	{
		return nearPassBusCount;
	}

	public static int getNearPassPoliceCount ()
	{
		return nearPassPoliceCount;
	}

	public static int getNearPassCountInWrongLane ()
	{
		return nearPassCountInWrongLane;
	}

	public static string getFinalWrongLane ()
	{
		return finalWrongLaneDuration.ToString ("0.0");
	}

	public static int getFinalScoreCoins ()
	{
		// A final score of 3000 gives 30 coins.
		return (int)(finalScore * 0.01f);
	}

	public static int getFinalDistanceCoins ()
	{
		// Distance is in kilometres, so each kilometre gives 100 coins.
		return (int)(finalDistance * 100);
	}

	public static int getFinalNearPassCoins ()
	{
		// Five near passes give 100 coins.
		return finalNearPassCount * 20;
	}

	public static int getFinalHighSpeedCoins ()
	{
		// 3.5 seconds at high speed give 35 coins.
		return (int)(finalHighspeedDuration * 10);
	}

	public static int getFinalWrongLaneCoins ()
	{
		// 2.9 seconds in the wrong lane give 11.6, truncated to 11 coins.
		return (int)(finalWrongLaneDuration * 4);
	}

	public static int getFinalTotalCoins ()
	{
		// Each part is truncated on its own before summing: score 3000, 2.5 km, 5 near passes, 3.5
		// s and 2.9 s give 30 + 250 + 100 + 35 + 11 = 426.
		return (getFinalScoreCoins () +
		getFinalDistanceCoins () +
		getFinalNearPassCoins () +
		getFinalHighSpeedCoins () +
		getFinalWrongLaneCoins ());
	}

	/// <summary>
	/// Ends extra time, so the time-attack clock counts down again.
	/// </summary>
	public static void extraTimeRoadEnded ()
	{
		isInExtraTime = false;
		if (extraTimeEnded != null)
			extraTimeEnded.Invoke ();
	}

	/// <summary>
	/// Starts extra time, so Update makes the time-attack clock grow with speed.
	/// </summary>
	public static void extraTimeRoadStarted ()
	{
		isInExtraTime = true;
		if (extraTimeStarted != null)
			extraTimeStarted.Invoke ();
	}
}
