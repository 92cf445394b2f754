using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A message popup with a title, a message and the buttons its caller adds; a click hides it, then
/// runs the button's action.
/// </summary>
public class PopupController : MonoBehaviour
{
	private static PopupController _instance;
	public static PopupController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PopupController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text titleLabel;
	public Text messageLabel;
	public GameObject buttonContainer;
	public Color grayColor = new Color(0.55f, 0.55f, 0.55f);
	public Color yellowColor = new Color(1f, 0.76f, 0f);

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display(string title, string message)
	{
		// a new popup replaces the buttons of the last one
		removeButtons(instance.buttonContainer);
		instance.titleLabel.text = title;
		instance.messageLabel.text = message;
		instance.container.SetActive(true);
	}

	public static void addButton(string label, UnityAction action, PopupButtonColor color)
	{
		GameObject go = addButton(instance.buttonContainer, label, () =>
		{
			hide();
			if (action != null)
			{
				action();
			}
		});
		go.transform.Find("bg").GetComponent<Image>().color = color == PopupButtonColor.YELLOW ? instance.yellowColor : instance.grayColor;
	}

	/// <summary>
	/// A popup button under parent that clicks, then runs action; the store's rows use it too.
	/// </summary>
	public static GameObject addButton(GameObject parent, string label, UnityAction action)
	{
		GameObject go = Utilities.AddChild(parent, Resources.Load("UI/PopupButton") as GameObject);
		go.transform.Find("label").GetComponent<Text>().text = label;
		go.GetComponent<Button>().onClick.AddListener(() =>
		{
			MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
			action();
		});
		return go;
	}

	public static void removeButtons(GameObject parent)
	{
		for (int i = parent.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(parent.transform.GetChild(i).gameObject);
		}
	}

	public static void hide()
	{
		instance.container.SetActive(false);
	}
}
