/*
 * Plays the race audio. A looping engine clip's pitch follows the car's rpm every frame, a looping
 * nitro clip can be started and stopped, and four added sources are reused in turn for one-shot
 * effects. A shared pitchFactor, 0.5 in slow motion and 1 otherwise, scales the engine pitch each
 * frame and the nitro pitch when changed; one-shots take it when they start.
 * fadeOutCarEngineVolume fades the engine to silence over one second. A game restart cancels the
 * fade and restores full volume.
 */
using UnityEngine;
using System.Collections;

// Race sounds: the engine (pitch follows the rpm), the nitro, and a pool for one-shot effects.
public class SoundController : MonoBehaviour
{
	private static SoundController _instance;
	public static SoundController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SoundController>();
			}
			return _instance;
		}
	}

	public AudioSource engineSource;
	public AudioSource nitroSource;
	public AudioClip engineClip;
	public AudioClip nitroClip;
	// one clip per AudioType, indexed by its value
	public AudioClip[] clips = new AudioClip[9];

	private const int poolSize = 4;
	// the rpm range of CarController: idle to the top of a gear
	private const float idleRPM = 1000f;
	private const float maxRPM = 8000f;
	private const float minEnginePitch = 0.6f;
	private const float maxEnginePitch = 2f;
	private const float slowMotionPitch = 0.5f;
	private const float fadeDuration = 1f;

	private AudioSource[] pool;
	private int nextPoolIndex;
	private float pitchFactor = 1f;
	private IEnumerator fadeEnumerator;

	void Awake()
	{
		pool = new AudioSource[poolSize];
		for (int i = 0; i < poolSize; i++)
		{
			// The pool is filled in Awake, so the sources exist before OnEnable or any
			// playFromPool call.
			pool[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	void OnEnable()
	{
		// Subscribed only while enabled and removed in OnDisable, so a disabled controller does
		// not react to restarts.
		GameController.gameRestarted += resetEngineVolume;
		engineSource.clip = engineClip;
		engineSource.loop = true;
		resetEngineVolume();
		engineSource.Play();
	}

	void OnDisable()
	{
		GameController.gameRestarted -= resetEngineVolume;
		engineSource.Stop();
		nitroSource.Stop();
	}

	void Update()
	{
		// Lerp clamps its fraction to 0..1. At 4500 rpm the fraction is 0.5 and the pitch is 1.3;
		// below 1000 rpm the pitch stays 0.6, and above 8000 rpm it stays 2. The result is then
		// multiplied by pitchFactor.
		engineSource.pitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, (GameController.carController.currentRPM - idleRPM) / (maxRPM - idleRPM)) * pitchFactor;
	}

	public void playFromPool(AudioType type)
	{
		AudioSource source = pool[nextPoolIndex];
		// Sources are used round-robin, so a fifth sound stops whichever of the four started
		// earliest.
		nextPoolIndex = (nextPoolIndex + 1) % pool.Length;
		source.Stop();
		// The AudioType value indexes clips, so the array must hold its clips in the enum's order.
		source.clip = clips[(int)type];
		source.pitch = pitchFactor;
		source.Play();
	}

	public void startNitroSound()
	{
		nitroSource.clip = nitroClip;
		nitroSource.loop = true;
		nitroSource.pitch = pitchFactor;
		nitroSource.Play();
	}

	public void stopNitroSound()
	{
		nitroSource.Stop();
	}

	public void slowDownAudio()
	{
		pitchFactor = slowMotionPitch;
		nitroSource.pitch = pitchFactor;
	}

	public void endSlowDownAudio()
	{
		pitchFactor = 1f;
		nitroSource.pitch = pitchFactor;
	}

	public void fadeOutCarEngineVolume()
	{
		// A running fade is stopped first so two coroutines never write the volume at once. The
		// new fade starts from the current volume.
		if (fadeEnumerator != null)
		{
			StopCoroutine(fadeEnumerator);
		}
		fadeEnumerator = fadeOutEnumerator();
		StartCoroutine(fadeEnumerator);
	}

	private IEnumerator fadeOutEnumerator()
	{
		// unscaled time, so the fade also ends while the game is frozen
		float begin = Time.realtimeSinceStartup;
		float startVolume = engineSource.volume;
		while (Time.realtimeSinceStartup < begin + fadeDuration)
		{
			engineSource.volume = Mathf.Lerp(startVolume, 0f, (Time.realtimeSinceStartup - begin) / fadeDuration);
			yield return null;
		}
		engineSource.volume = 0f;
		fadeEnumerator = null;
	}

	private void resetEngineVolume()
	{
		if (fadeEnumerator != null)
		{
			StopCoroutine(fadeEnumerator);
			fadeEnumerator = null;
		}
		engineSource.volume = 1f;
	}
}
