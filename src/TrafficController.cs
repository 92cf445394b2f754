/*
 * Keeps up to maxAICount traffic cars in a band around the player's bike. Awake loads the prefabs
 * and disables the component until it is enabled. Each Update first removes cars more than 40
 * behind or more than 600 ahead, then spawns cars 20 to 60 apart, at least 200 ahead of the bike
 * (60 on a first fill). resetTraffic destroys every car and sets lastSpawnZ back to NaN, so the
 * next Update does a first fill again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrafficController : MonoBehaviour
{
	public int maxAICount = 10;

	private static readonly string[] trafficNames = { "Sedan_1A", "Bus_1A", "Bus_1B", "Interceptor_1A" };
	private const float minSpeed = 40;
	private const float maxSpeed = 80;
	private const float spawnAhead = 200;

	private List<AIController> cars = new List<AIController> ();
	private GameObject[] prefabs;
	/// <summary>
	/// NaN means nothing has been spawned since the start or the last reset; Update tests for it to
	/// choose the first fill.
	/// </summary>
	private float lastSpawnZ = float.NaN;

	void Awake ()
	{
		prefabs = new GameObject[trafficNames.Length];
		for (int i = 0; i < trafficNames.Length; i++)
			prefabs [i] = Resources.Load ("Traffic/" + trafficNames [i]) as GameObject;
		// Spawning starts when GameController enables the traffic.
		enabled = false;
	}

	public void resetTraffic ()
	{
		foreach (AIController car in cars)
			Destroy (car.gameObject);
		cars.Clear ();
		lastSpawnZ = float.NaN;
	}

	void Update ()
	{
		float playerZ = GameController.carController.transform.position.z;
		bool isFirstFill = float.IsNaN (lastSpawnZ);
		if (isFirstFill)
			lastSpawnZ = playerZ + 40;
		for (int i = cars.Count - 1; i >= 0; i--) {
			float z = cars [i].aiTransform.position.z;
			// The count test also trims the list from its end while there are more cars than
			// maxAICount, for example after maxAICount is lowered.
			if (z < playerZ - 40 || z > playerZ + spawnAhead + 400 || cars.Count > maxAICount) {
				Destroy (cars [i].gameObject);
				cars.RemoveAt (i);
			}
		}
		// The traffic drove off past the band while the bike stood still: spawning starts again at its near end.
		if (lastSpawnZ > playerZ + spawnAhead + 400)
			lastSpawnZ = playerZ;
		while (cars.Count < maxAICount) {
			// On a first fill with the bike at 0, lastSpawnZ starts at 40, and the first car goes
			// to max(40 + 30, 60) = 70 for a gap of 30. After that, each car is placed at least
			// 200 ahead of the bike.
			lastSpawnZ = Mathf.Max (lastSpawnZ + Random.Range (20f, 60f), playerZ + (isFirstFill ? 60 : spawnAhead));
			spawn (lastSpawnZ);
		}
	}

	void spawn (float z)
	{
		GameObject go = Instantiate (prefabs [Random.Range (0, prefabs.Length)]) as GameObject;
		AIController ai = go.GetComponent<AIController> ();
		float x, direction = 1;
		if (ApplicationController.laneType == LaneType.TWOLANES) {
			// On two lanes, the direction is +1 or -1 and x is ±1.75 to match. On four lanes, the
			// direction stays 1 and x is one of -5.25, -1.75, 1.75 or 5.25.
			direction = Random.Range (0, 2) == 0 ? 1 : -1;
			x = 1.75f * direction;
		}
		else {
			x = -5.25f + 3.5f * Random.Range (0, 4);
		}
		// In free ride every car takes the game's freeModeSpeed. Otherwise each car gets a random
		// speed from 40 to 80.
		float speed = ApplicationController.gameType == GameType.FREE_RIDE ? GameController.instance.freeModeSpeed : Random.Range (minSpeed, maxSpeed);
		ai.init (new Vector3 (x, 0, z), speed, direction);
		cars.Add (ai);
	}
}
