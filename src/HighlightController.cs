using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Points at one widget with a ring and explains its feature; closing it lets the startup queue go on.
/// </summary>
public class HighlightController : MonoBehaviour
{
	private static HighlightController _instance;
	public static HighlightController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<HighlightController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public RectTransform ring;
	public Text titleLabel;
	public Text descriptionLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void show(Graphic graphic, float size, string title, string description)
	{
		// the ring sits on the widget, size units around it
		instance.ring.position = graphic.rectTransform.position;
		Rect rect = graphic.rectTransform.rect;
		instance.ring.sizeDelta = new Vector2(rect.width + size, rect.height + size);
		instance.titleLabel.text = title;
		instance.descriptionLabel.text = description;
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
