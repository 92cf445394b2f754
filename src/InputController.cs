using UnityEngine;

public class InputController : MonoBehaviour
{
	public delegate void InputHandler ();

	public static event InputHandler nitroPressed;
	public static event InputHandler nitroReleased;
	public static event InputHandler brakeButtonPressed;
	public static event InputHandler brakeButtonReleased;
	public static event InputHandler pausePressed;
	public static event InputHandler resumePressed;
	public static event InputHandler settingsPressed;
	public static event InputHandler restartPressed;
	public static event InputHandler homePressed;
	public static event InputHandler highScoresPressed;

	public static bool isGasPressed;
	public static bool isBrakePressed;

	private static InputController _instance;
	public static InputController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<InputController> ();
			}
			return _instance;
		}
	}

	public ControlMode controlMode {
		get { return DataController.instance.controlMode; }
	}

	static float touchSteer;

	// The 3-2-1 countdown runs on real time: a pause taken during it would not hold the race.
	bool isCountingDown;

	void OnEnable ()
	{
		InGameController.screenTimerBegan += countdownBegan;
		InGameController.screenTimerEnded += countdownEnded;
	}

	void OnDisable ()
	{
		InGameController.screenTimerBegan -= countdownBegan;
		InGameController.screenTimerEnded -= countdownEnded;
	}

	void countdownBegan () { isCountingDown = true; }
	void countdownEnded () { isCountingDown = false; }

	// Steering, -1 (left) to 1 (right): the phone's sideways tilt, or the touched side of the screen.
	public static float steer {
		get { return Mathf.Clamp (DataController.instance.controlMode == ControlMode.TILT ? Input.acceleration.x : touchSteer, -1f, 1f); }
	}

	// The touch areas: -1 while the left side is held, 1 the right side, 0 on release.
	public void steerTouch (float direction) { touchSteer = direction; }

	static void raise (InputHandler handler)
	{
		if (handler != null)
			handler ();
	}

	public void gasDown () { isGasPressed = true; }
	public void gasUp () { isGasPressed = false; }

	public void brakeDown ()
	{
		isBrakePressed = true;
		raise (brakeButtonPressed);
	}

	public void brakeUp ()
	{
		isBrakePressed = false;
		raise (brakeButtonReleased);
	}

	public void nitroDown () { raise (nitroPressed); }
	public void nitroUp () { raise (nitroReleased); }
	public void pauseClicked ()
	{
		// As GameController.OnApplicationPause, no pause while the continue screen is open.
		if (!isCountingDown && !ExtraLifeUIController.isOpen)
			raise (pausePressed);
	}
	public void resumeClicked () { raise (resumePressed); }
	public void settingsClicked () { raise (settingsPressed); }
	public void restartClicked () { raise (restartPressed); }
	public void homeClicked () { raise (homePressed); }
	public void highScoresClicked () { raise (highScoresPressed); }
}
