/*
 * Puts the camera at a fixed offset from the player's bike in LateUpdate, after the bike has
 * moved, using the offset for the current camera mode. While a flag animation runs, the offset and
 * yaw blend over 1.5 s toward a side position that looks back at the bike. resetCamera ends the
 * blend and snaps the camera to the normal view.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public CameraSettings currentCameraSettings = new CameraSettings ();

	private static readonly Vector3 chaseOffset = new Vector3 (0, 2.2f, -5f);
	private static readonly Vector3 hoodOffset = new Vector3 (0, 1.3f, 0.2f);
	private static readonly Vector3 backOffset = new Vector3 (0, 3f, -9f);
	private static readonly Vector3 flagOffset = new Vector3 (4f, 1.5f, 6f);

	/// <summary>
	/// A value of -1 means no flag animation is running. Any other value is the Time.time at which
	/// the animation began.
	/// </summary>
	private float flagAnimationStart = -1;

	private static CameraController _instance;
	public static CameraController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<CameraController> ();
			}
			return _instance;
		}
	}

	public void resetCamera ()
	{
		flagAnimationStart = -1;
		follow ();
	}

	// A short swing to the side of the bike at the multiplayer finish line, looking back at it.
	public void displayFlagAnimation ()
	{
		flagAnimationStart = Time.time;
	}

	void LateUpdate ()
	{
		follow ();
	}

	void follow ()
	{
		if (GameController.carController == null)
			return;
		Vector3 target = GameController.carController.transform.position;
		// Any mode other than HOOD or BACK uses the chase offset.
		Vector3 offset = currentCameraSettings.mode == CameraMode.HOOD ? hoodOffset : currentCameraSettings.mode == CameraMode.BACK ? backOffset : chaseOffset;
		float yaw = 0;
		if (flagAnimationStart >= 0) {
			// t rises from 0 to 1 over 1.5 s and then stays at 1. The camera holds flagOffset with
			// a yaw of -146 until resetCamera is called.
			float t = Mathf.Clamp01 ((Time.time - flagAnimationStart) / 1.5f);
			offset = Vector3.Lerp (offset, flagOffset, t);
			yaw = Mathf.Lerp (0, -146, t);
		}
		transform.position = target + offset;
		transform.rotation = Quaternion.Euler (10, yaw, 0);
	}
}

[System.Serializable]
public class CameraSettings
{
	public CameraMode mode;
}
