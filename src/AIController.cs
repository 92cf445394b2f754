/*
 * Moves one traffic car along the road each frame and tests it against the player's bike, which it
 * reads from GameController.carController. init places the car, faces it along its direction and
 * clears its flags. Update slows a crashed car to a stop, then compares the gaps between the two
 * cars with the sums of their half sizes. An overlap, or a z crossing between two frames, calls
 * hit. A crossing just outside the car's width at 100 km/h or more counts once as a near pass.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
	public Transform aiTransform;
	public float speed;
	public bool isCrashed;
	public bool isColliderEnabled;
	public int multiplayerIndex = -1;
	public float halfWidth;
	public float halfLength;
	public MeshRenderer stopLights;

	// 1 with the player, -1 oncoming
	private float direction;
	private bool isPassed;
	/// <summary>
	/// The z gap to the bike on the previous frame. Update carries it from one call to the next to
	/// detect a crossing.
	/// </summary>
	private float lastDz;

	public void init (Vector3 position, float speed, float direction)
	{
		aiTransform.position = position;
		// Oncoming traffic, where direction is negative, is turned 180 degrees about y so it faces
		// the bike.
		aiTransform.rotation = Quaternion.Euler (0, direction < 0 ? 180 : 0, 0);
		this.speed = speed;
		this.direction = direction;
		isCrashed = false;
		isColliderEnabled = true;
		isPassed = false;
		// NaN fails every comparison, so the first Update after init sees no crossing. An overlap
		// on that first frame still counts as end-on in hit.
		lastDz = float.NaN;
		switchStops (false);
	}

	public void switchStops (bool isOn)
	{
		stopLights.enabled = isOn;
	}

	void Update ()
	{
		float dt = Time.deltaTime;
		// A crashed car loses 60 km/h per second until it stops.
		if (isCrashed)
			speed = Mathf.MoveTowards (speed, 0, 60 * dt);
		// speed is in km/h and dividing by 3.6 gives m/s. For example, 72 km/h with direction -1
		// moves the car 20 m toward negative z each second.
		aiTransform.position += Vector3.forward * (speed / 3.6f * direction * dt);

		CarController car = GameController.carController;
		Vector3 carPos = car.transform.position;
		float dx = carPos.x - aiTransform.position.x;
		float dz = carPos.z - aiTransform.position.z;
		float prevDz = lastDz;
		// The gap is stored before the early return below. It therefore stays current while the
		// game is not running or the bike is down, and a stale value cannot fake a crossing later.
		lastDz = dz;
		if (GameController.gameStatus != GameStatus.INGAME || car.carStatus != CarStatus.NORMAL || isCrashed)
			return;
		// Two boxes overlap on an axis when the gap between their centres is less than the sum of
		// their half sizes. For example, half widths of 0.5 and 1 give an hw of 1.5.
		float hw = car.halfWidth + halfWidth;
		float hl = car.halfLength + halfLength;
		// Crossed this car's z during the frame (from behind, or meeting an oncoming one).
		bool crossed = prevDz < 0 && dz >= 0;

		if (isColliderEnabled && !car.isInvulnerable && Mathf.Abs (dx) < hw && (Mathf.Abs (dz) < hl || crossed)) {
			// Outside this car's length on the last frame: the bike ran into it end-on.
			hit (car, dx, float.IsNaN (prevDz) || Mathf.Abs (prevDz) >= hl);
		}
		else if (crossed && !isPassed && Mathf.Abs (dx) < hw + 1.2f && Mathf.Abs (dx) >= hw && car.currentSpeed >= 100) {
			// This branch is reached only when the side gap is at least hw but less than hw + 1.2.
			// isPassed then limits the report to one per init.
			isPassed = true;
			// side is -1 only on a two-lane road with the bike left of centre.
			float side = ApplicationController.laneType == LaneType.TWOLANES && carPos.x < 0 ? -1 : 1;
			GameController.playerMadeNearPass (side, gameObject.name.Replace ("(Clone)", "").Trim ());
		}
	}

	/// <summary>
	/// Marking the car crashed and disabling its collider keeps Update from testing it again. A
	/// positive dx means the bike is to the right of the car's centre, so the hit counts as LEFT
	/// and the impact point sits on the bike's left side.
	/// </summary>
	void hit (CarController car, float dx, bool endOn)
	{
		isCrashed = true;
		isColliderEnabled = false;
		switchStops (true);
		CollisionType type;
		Vector3 point = car.transform.position;
		if (endOn) {
			type = CollisionType.BACK;
			point += car.halfLength * Vector3.forward;
		}
		else if (dx > 0) {
			type = CollisionType.LEFT;
			point -= car.halfWidth * Vector3.right;
		}
		else {
			type = CollisionType.RIGHT;
			point += car.halfWidth * Vector3.right;
		}
		GameController.instance.recordCrash (type, this, true);
		GameController.instance.playCrashParticleAtPos (point, true);
		InGameController.instance.displayBrokenGlass (dx > 0);
		GameController.instance.playerMadeCrash (type);
	}
}
