/*
 * Drives the player's bike from input, or replays an opponent's saved race, and keeps the speed,
 * gear and RPM that other code reads. Both Instantiate methods load a prefab from Cars/, apply its
 * looks and call resetCar. For the player, Update integrates speed and sideways position and adds
 * to race timers kept as GameController statics. In multiplayer it also appends a sample every 0.1
 * s of race time. For an opponent, Update interpolates those samples instead. Invulnerability is a
 * time window that the traffic collision test reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarController : MonoBehaviour
{
	public string model;
	public CarData carData { get; private set; }
	/// <summary>
	/// resetCar sets this from carData. The driving, gear and realign code read this copy.
	/// </summary>
	public CarData cachedCarData { get; private set; }
	public CarStatus carStatus;
	public float currentSpeed;
	public float currentRPM;
	public int currentGear;
	public float currentStrafeSpeed;
	public bool hasExtraLife;
	public float maxGasDuration;
	public MeshRenderer bodyRenderer;
	public MeshRenderer decalRenderer;
	public MeshRenderer tireRenderer;
	public ParticleSystem exhaust;
	public GameFlareController stopFlares;

	private bool isOpponent;
	private bool flaresPrepared;
	private float gasDuration;
	private float invulnerableUntil;
	private float nextSampleTime;
	private int sampleIndex;

	/// <summary>
	/// invulnerableUntil is 0 after resetCar, so the bike stays vulnerable until makeInvulnerable
	/// runs.
	/// </summary>
	public bool isInvulnerable { get { return Time.time < invulnerableUntil; } }
	public float halfWidth { get { return carData.size.x / 2; } }
	/// <summary>
	/// size.y is the bike's length along the road.
	/// </summary>
	public float halfLength { get { return carData.size.y / 2; } }

	public static CarController InstantiatePlayer (string model)
	{
		CarController car = create (model);
		// The saved indexes index the car's arrays directly in applyLooks. When nothing has been
		// saved, each reads 0, the first item.
		car.applyLooks (DataController.instance.getLastSelectedColorForCar (model),
			DataController.instance.getLastSelectedDecalForCar (model),
			DataController.instance.getLastSelectedTiresForCar (model));
		car.resetCar ();
		return car;
	}

	public static CarController InstantiateOpponent (string model, int colorID, int decalID, int tireID, string name)
	{
		CarController car = create (model);
		car.isOpponent = true;
		if (!string.IsNullOrEmpty (name))
			car.gameObject.name = name;
		car.applyLooks (colorID, decalID, tireID);
		car.resetCar ();
		return car;
	}

	static CarController create (string model)
	{
		// Awake runs during Instantiate, so carData is already set when applyLooks reads it.
		GameObject go = Instantiate (Resources.Load ("Cars/" + model) as GameObject) as GameObject;
		return go.GetComponent<CarController> ();
	}

	void applyLooks (int colorID, int decalID, int tireID)
	{
		setColor (carData.availableColors [colorID]);
		setDecal (carData.availableDecals [decalID]);
		setTires (carData.availableTires [tireID]);
	}

	void Awake ()
	{
		carData = ApplicationController.getCarWithModel (model);
		// Driving starts when GameController.carReady enables the car.
		enabled = false;
	}

	public void resetCar ()
	{
		cachedCarData = carData;
		// Stops any Invoke calls still pending on this component from an earlier ride.
		CancelInvoke ();
		carStatus = CarStatus.NORMAL;
		currentSpeed = 0;
		currentGear = 1;
		currentRPM = 0;
		currentStrafeSpeed = cachedCarData.upgradedHandling;
		hasExtraLife = carData.hasExtraLife;
		maxGasDuration = 0;
		gasDuration = 0;
		invulnerableUntil = 0;
		nextSampleTime = 0;
		sampleIndex = 0;
		// The ride restarts at the origin, and getDistance measures from here.
		transform.position = Vector3.zero;
		turnExhaustOff ();
		switchStops (false);
	}

	public void realignCar ()
	{
		// Lane centres are 3.5 apart. The loop keeps the nearest centre, and a tie keeps the
		// earlier one. For example, x = 0 on four lanes gives -1.75.
		float[] lanes = ApplicationController.laneType == LaneType.TWOLANES ? new float[] { -1.75f, 1.75f } : new float[] { -5.25f, -1.75f, 1.75f, 5.25f };
		Vector3 pos = transform.position;
		float best = lanes [0];
		foreach (float lane in lanes)
			if (Mathf.Abs (lane - pos.x) < Mathf.Abs (best - pos.x))
				best = lane;
		transform.position = new Vector3 (best, pos.y, pos.z);
		// The bike resumes at half its upgraded top speed with 2 s of invulnerability.
		currentSpeed = cachedCarData.upgradedMaxSpeed * 0.5f;
		makeInvulnerable ();
	}

	public void makeInvulnerable ()
	{
		carStatus = CarStatus.NORMAL;
		invulnerableUntil = Time.time + 2f;
	}

	public float getDistance ()
	{
		// z advances in metres, so dividing by 1000 gives kilometres.
		return transform.position.z / 1000;
	}

	public Vector3 getPosition ()
	{
		return transform.position;
	}

	public void turnExhaustOn ()
	{
		exhaust.Play ();
	}

	public void turnExhaustOff ()
	{
		exhaust.Stop ();
	}

	public void turnStopsOn ()
	{
		switchStops (true);
	}

	void switchStops (bool isOn)
	{
		// The flares are prepared once, on the first switch. resetCar makes that switch.
		if (!flaresPrepared) {
			flaresPrepared = true;
			stopFlares.prepare ();
		}
		stopFlares.toggle (isOn);
	}

	public void setColor (CarColor color)
	{
		// Renderer.material gives this renderer its own material instance. Recolouring it leaves
		// other bikes made from the same prefab unchanged.
		bodyRenderer.material.color = color.color;
	}

	public void setDecal (CarDecal decal)
	{
		decalRenderer.material.mainTexture = Resources.Load ("Decals/" + decal.folder + "/diffuse") as Texture2D;
	}

	public void setTires (CarTire tire)
	{
		tireRenderer.material.color = tire.color;
	}

	void Update ()
	{
		if (isOpponent) {
			replayOpponent ();
			return;
		}
		float dt = Time.deltaTime;
		// This runs before the game-status check, so a crashed bike keeps slowing by 150 km/h per
		// second even outside a race.
		if (carStatus == CarStatus.CRASHED)
			currentSpeed = Mathf.MoveTowards (currentSpeed, 0, 150 * dt);
		if (GameController.gameStatus != GameStatus.INGAME)
			return;
		// Active nitro counts as gas even when the pedal is released.
		bool gas = InputController.isGasPressed || GameController.isNitroActive;
		bool brake = InputController.isBrakePressed;
		// Nitro raises the speed cap by 30% and doubles acceleration.
		float maxSpeed = cachedCarData.upgradedMaxSpeed * (GameController.isNitroActive ? 1.3f : 1f);

		if (carStatus == CarStatus.NORMAL) {
			// The brake overrides gas. With gas held at or above the cap, for example once nitro
			// ends, speed eases toward maxSpeed at 20 km/h per second. Without gas the bike coasts
			// down at 4 km/h per second.
			if (brake)
				currentSpeed = Mathf.MoveTowards (currentSpeed, 0, cachedCarData.upgradedBraking * dt);
			else if (gas && currentSpeed < maxSpeed)
				currentSpeed = Mathf.Min (maxSpeed, currentSpeed + cachedCarData.upgradedAcceleration * (GameController.isNitroActive ? 2f : 1f) * dt);
			else
				currentSpeed = Mathf.MoveTowards (currentSpeed, gas ? maxSpeed : 0, (gas ? 20 : 4) * dt);
		}
		switchStops (brake && carStatus == CarStatus.NORMAL);

		// gasDuration counts the current unbroken run of gas without brake. maxGasDuration keeps
		// the longest run since resetCar.
		gasDuration = gas && !brake ? gasDuration + dt : 0;
		maxGasDuration = Mathf.Max (maxGasDuration, gasDuration);

		Vector3 pos = transform.position;
		if (carStatus == CarStatus.NORMAL) {
			// The half-width of the drivable road.
			float limit = ApplicationController.laneType == LaneType.TWOLANES ? 3.5f : 7f;
			// Handling is in twentieths of a metre per second at full tilt; steering fades in at low speed.
			pos.x = Mathf.Clamp (pos.x + InputController.steer * currentStrafeSpeed * 0.05f * Mathf.Clamp01 (currentSpeed / 40) * dt, -limit, limit);
		}
		pos.z += currentSpeed / 3.6f * dt;
		transform.position = pos;

		int gears = cachedCarData.maxEngineGear;
		// Each gear covers an equal share of top speed, and RPM climbs from 1000 to 8000 within
		// the gear. For example, with a top speed of 200 and 5 gears the span is 40. At 90 km/h
		// that gives gear 3 and an RPM of 1000 + 7000 × 10/40 = 2750.
		float gearSpan = cachedCarData.upgradedMaxSpeed / gears;
		currentGear = Mathf.Clamp ((int)(currentSpeed / gearSpan) + 1, 1, gears);
		currentRPM = 1000 + 7000 * Mathf.Clamp01 ((currentSpeed - (currentGear - 1) * gearSpan) / gearSpan);

		// Opposite-lane time counts only on two lanes outside multiplayer, left of centre, while
		// moving and upright. The current run resets otherwise, while the final total keeps adding
		// up.
		if (ApplicationController.laneType == LaneType.TWOLANES && ApplicationController.gameType != GameType.MULTIPLAYER &&
		    pos.x < 0 && currentSpeed > 0 && carStatus == CarStatus.NORMAL) {
			GameController.currentOppositeLaneDuration += dt;
			GameController.finalWrongLaneDuration += dt;
		}
		else {
			GameController.currentOppositeLaneDuration = 0;
		}
		// High-speed time builds at 100 km/h or more in every game type except free ride.
		if (currentSpeed >= 100 && ApplicationController.gameType != GameType.FREE_RIDE)
			GameController.finalHighspeedDuration += dt;

		if (ApplicationController.gameType == GameType.MULTIPLAYER && GameController.isRecording && GameController.multiplayerGameTime >= nextSampleTime) {
			// The next sample is due 0.1 s after the current race time, so gaps between samples
			// can exceed 0.1 s by up to one frame.
			nextSampleTime = GameController.multiplayerGameTime + 0.1f;
			recordSample ();
		}
	}

	// Adds where the bike is now to the recorded race; the finish adds the point where the line was crossed.
	public void recordSample ()
	{
		if (GameController.isRecording)
			GameController.multiplayerDataCar.AddRange (new float[] { GameController.multiplayerGameTime, transform.position.x, transform.position.z, currentSpeed });
	}

	// The opponent rides a saved race: samples of (time, x, z, speed), interpolated at the race clock.
	void replayOpponent ()
	{
		List<float> data = MultiplayerConnection.GameData.MultiplayerData.CarData;
		// At least one complete sample is needed.
		if (data.Count < 4)
			return;
		float t = GameController.multiplayerGameTime;
		int last = data.Count / 4 - 1;
		// sampleIndex only moves forward, and resetCar sets it back to 0. It passes every sample
		// whose time is at or before the race clock.
		while (sampleIndex < last && data [(sampleIndex + 1) * 4] <= t)
			sampleIndex++;
		int a = sampleIndex * 4;
		// Past the final sample, b equals a and k is 0, so the opponent holds its last recorded
		// state.
		int b = Mathf.Min (sampleIndex + 1, last) * 4;
		// With samples at 1.0 and 1.1 s and a clock of 1.04 s, k is 0.4. Samples with equal times
		// give 0.
		float k = data [b] > data [a] ? Mathf.Clamp01 ((t - data [a]) / (data [b] - data [a])) : 0;
		transform.position = new Vector3 (Mathf.Lerp (data [a + 1], data [b + 1], k), transform.position.y, Mathf.Lerp (data [a + 2], data [b + 2], k));
		currentSpeed = Mathf.Lerp (data [a + 3], data [b + 3], k);
	}
}
