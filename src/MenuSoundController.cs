/*
 * Plays menu sounds through a ring of four AudioSources added in Awake, so up to four clicks can
 * overlap, and loops the menu music on a fifth source.
 */
using UnityEngine;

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

	private AudioSource[] pool;
	private int next;
	private AudioSource musicSource;

	void Awake()
	{
		pool = new AudioSource[4];
		for (int i = 0; i < pool.Length; i++)
		{
			pool[i] = gameObject.AddComponent<AudioSource>();
		}
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.clip = menuMusic;
		musicSource.loop = true;
	}

	public void playFromPool(AudioType type)
	{
		AudioSource source = pool[next];
		// The sources are used in turn: the fifth call reuses the first source and cuts off
		// whatever it is still playing.
		next = (next + 1) % pool.Length;
		source.Stop();
		// A type beyond the end of the clips array plays nothing instead of throwing.
		source.clip = (int)type < clips.Length ? clips[(int)type] : null;
		source.Play();
	}

	public static void startMenuMusic()
	{
		// This check keeps a return to a menu from restarting music that is already playing from
		// its beginning.
		if (!instance.musicSource.isPlaying)
		{
			instance.musicSource.Play();
		}
	}

	public static void stopMenuMusic()
	{
		instance.musicSource.Stop();
	}
}
