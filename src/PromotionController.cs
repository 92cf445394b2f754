using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The promotion of the synced data, shown at start-up; its button opens the promoted page.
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
	public Text titleLabel;
	public Text textLabel;

	private static Promotion promotion
	{
		get { return ApplicationController.instance.syncedData.promotion; }
	}

	// an unset promotion may still exist with empty fields
	public static bool hasPromotion
	{
		get { return promotion != null && !string.IsNullOrEmpty(promotion.title); }
	}

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.titleLabel.text = promotion.title;
		instance.textLabel.text = promotion.text;
		instance.container.SetActive(true);
	}

	public void buttonOpenClicked()
	{
		Application.OpenURL(promotion.url);
		buttonCloseClicked();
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
