using UnityEngine;

/// <summary>
/// A promotion popup at start-up; the synced data holds no promotion, so there is none to show.
/// </summary>
public class PromotionController : MonoBehaviour
{
	private static PromotionController _instance;
	public static PromotionController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PromotionController>();
			}
			return _instance;
		}
	}

	public GameObject container;

	public static bool hasPromotion
	{
		get { return false; }
	}

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.container.SetActive(true);
	}

	public void buttonCloseClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
	}

	public void hide()
	{
		container.SetActive(false);
		MenuController.executeNextStartupAction();
	}
}
