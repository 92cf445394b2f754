using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The starter pack offer of the synced data and the time it has left; buying stays unpaid here.
/// </summary>
public class StarterPackController : MonoBehaviour
{
	private static StarterPackController _instance;
	public static StarterPackController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<StarterPackController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text coinsLabel;
	public Text timeLeftLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.container.SetActive(true);
		instance.Update();
	}

	void Update()
	{
		if (!container.activeSelf)
		{
			return;
		}
		StarterPack pack = ApplicationController.instance.syncedData.starterPack;
		// the pack lasts duration seconds from the install, as MenuController.displayStarterPackIcon counts
		int left = Mathf.Max(0, DataController.instance.installTimeStamp + pack.duration - Utilities.currentTimestamp);
		coinsLabel.text = pack.coins.ToString("N0");
		timeLeftLabel.text = string.Format("{0:00}:{1:00}:{2:00}", left / 3600, left / 60 % 60, left % 60);
	}

	public void buttonCloseClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
	}

	public void hide()
	{
		container.SetActive(false);
	}
}
