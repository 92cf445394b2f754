/*
 * Each frame of a race, turns the car's forward position into entry and exit calls for the
 * extra-time section on GameController, making each call only when the state changes.
 */
using UnityEngine;

// Time attack: an extra-time road section every `interval` metres, `length` metres long.
public class ExtraTimeController : MonoBehaviour
{
	private const float interval = 1000;
	private const float length = 60;

	private static ExtraTimeController _instance;
	public static ExtraTimeController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ExtraTimeController> ();
			}
			return _instance;
		}
	}

	public void resetExtraTimes ()
	{
		if (GameController.isInExtraTime)
			GameController.extraTimeRoadEnded ();
	}

	void Update ()
	{
		if (GameController.gameStatus != GameStatus.INGAME)
			return;
		float z = GameController.carController.transform.position.z;
		int section = Mathf.FloorToInt (z / interval);
		// Example: z = 2030 gives section 2 and is 30 m into it, so it is inside; z = 40 is
		// section 0, so the first 60 m of the road never count.
		bool inside = section > 0 && z - section * interval < length;
		if (inside && !GameController.isInExtraTime)
			GameController.extraTimeRoadStarted ();
		else if (!inside && GameController.isInExtraTime)
			GameController.extraTimeRoadEnded ();
	}
}
