/*
 * Holds the free ride's traffic speed and density between displays, refreshes the labels on every
 * change and on display, and passes both values to GameController when start is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

// Free ride's settings, shown before the ride and on restart: the traffic's speed and density.
public class FreeModeSettingsController : MonoBehaviour
{
	private static FreeModeSettingsController _instance;
	public static FreeModeSettingsController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<FreeModeSettingsController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text speedLabel;
	public Text densityLabel;

	// km/h
	private float speed = 80f;
	// 0..1
	private float density = 0.5f;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.refresh();
		instance.container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	public void setSpeed(float kmh)
	{
		// A negative speed becomes 0; there is no upper bound.
		speed = Mathf.Max(0f, kmh);
		refresh();
	}

	public void setDensity(float value)
	{
		density = Mathf.Clamp01(value);
		refresh();
	}

	public void buttonStartClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		// The values sent are the unrounded ones, not the rounded numbers the labels show.
		GameController.instance.freeModeSettingsCompleted(speed, density);
	}

	private void refresh()
	{
		speedLabel.text = Mathf.RoundToInt(speed) + " km/h";
		// Density 0.5 shows as 50%; a speed of 80.4 shows as 80 km/h.
		densityLabel.text = Mathf.RoundToInt(density * 100) + "%";
	}
}
