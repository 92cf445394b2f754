using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Multiplayer traffic: the same cars on both sides of a race. Car i starts at z = 80 + 45 i, in
/// a lane and at a speed fixed by i, and is aiControllers[i] (its multiplayerIndex).
/// </summary>
public class MultiPlayerTrafficController : MonoBehaviour
{
	public List<AIController> aiControllers = new List<AIController> ();

	static readonly string[] models = { "Sedan_1A", "Bus_1A", "Sedan_1A", "Interceptor_1A", "Sedan_1A", "Bus_1B" };
	static readonly float[] lanes = { -5.25f, -1.75f, 1.75f, 5.25f };
	static readonly int[] lanePattern = { 0, 3, 1, 2, 3, 0, 2, 1, 0, 3, 2 };

	void Awake ()
	{
		// Spawning starts when GameController.carReady enables this.
		enabled = false;
	}

	void Start ()
	{
		// Up to 400 m past the finish line (past the first kilometre for a race without one).
		float end = Mathf.Max (MultiplayerConnection.SelectedRoomType.TargetDistance, 1f) * 1000 + 400;
		for (int i = 0; 80 + i * 45 <= end; i++) {
			GameObject go = Instantiate (Resources.Load<GameObject> ("Traffic/" + models [i % models.Length])) as GameObject;
			go.transform.SetParent (transform, false);
			AIController ai = go.GetComponent<AIController> ();
			ai.init (new Vector3 (lanes [lanePattern [i % lanePattern.Length]], 0, 80 + i * 45), 50 + 10 * ((i * 3) % 5), 1);
			ai.multiplayerIndex = i;
			aiControllers.Add (ai);
		}
	}
}
