using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu sounds and music; lives on the application object kept across scenes.
/// </summary>
public class MenuSoundController : MonoBehaviour
{
	private static MenuSoundController _instance;
	public static MenuSoundController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MenuSoundController>();
			}
			return _instance;
		}
	}

	// one clip per AudioType, indexed by its value
	public AudioClip[] clips;
	public AudioClip menuMusic;
	public int poolSize = 4;

	private List<AudioSource> pool;
	private int next;
	private AudioSource musicSource;

	private void createSources()
	{
		if (pool != null)
		{
			return;
		}
		pool = new List<AudioSource>();
		for (int i = 0; i < poolSize; i++)
		{
			pool.Add(gameObject.AddComponent<AudioSource>());
		}
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.clip = menuMusic;
		musicSource.loop = true;
		musicSource.volume = 0.6f;
	}

	public void playFromPool(AudioType type)
	{
		createSources();
		// takes a source that is not playing, else the next one in turn
		AudioSource source = pool.Find(s => !s.isPlaying) ?? pool[next++ % pool.Count];
		source.Stop();
		source.clip = (clips != null && (int)type < clips.Length) ? clips[(int)type] : null;
		source.volume = 1f;
		source.pitch = 1f;
		source.Play();
	}

	public static void startMenuMusic()
	{
		instance.createSources();
		if (!instance.musicSource.isPlaying)
		{
			instance.musicSource.Play();
		}
	}

	public static void stopMenuMusic()
	{
		instance.createSources();
		instance.musicSource.Stop();
	}
}
