using UnityEngine;

// Time attack: an extra-time road section every `interval` metres, `length` metres long.
public class ExtraTimeController : MonoBehaviour
{
	public float interval = 1000;
	public float length = 60;
	public Transform road;

	private bool isInside;

	private static ExtraTimeController _instance;
	public static ExtraTimeController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ExtraTimeController> ();
			}
			return _instance;
		}
	}

	void Start ()
	{
		resetExtraTimes ();
	}

	public void resetExtraTimes ()
	{
		isInside = false;
		if (GameController.isInExtraTime)
			GameController.extraTimeRoadEnded ();
		placeRoad (1);
	}

	// The marker of the next (or current) extra-time road.
	void placeRoad (int section)
	{
		if (road != null)
			road.position = new Vector3 (0, 0.01f, section * interval);
	}

	void Update ()
	{
		CarController car = GameController.carController;
		if (car == null || GameController.gameStatus != GameStatus.INGAME)
			return;
		float z = car.transform.position.z;
		int section = Mathf.FloorToInt (z / interval);
		bool inside = section > 0 && z - section * interval < length;
		placeRoad (inside ? section : section + 1);
		if (inside != isInside) {
			isInside = inside;
			if (inside)
				GameController.extraTimeRoadStarted ();
			else
				GameController.extraTimeRoadEnded ();
		}
	}
}
