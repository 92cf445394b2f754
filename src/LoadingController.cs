using UnityEngine;

/// <summary>
/// The loading screen shown while a scene or a server answer is on its way.
/// </summary>
public class LoadingController : MonoBehaviour
{
	private static LoadingController _instance;
	public static LoadingController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<LoadingController>();
			}
			return _instance;
		}
	}

	public GameObject container;

	public static void display()
	{
		instance.container.SetActive(true);
	}

	public static void hide()
	{
		instance.container.SetActive(false);
	}
}
