/*
 * Refreshes the menu header's level and coins from DataController on every frame. It also provides
 * show and hide toggles for the sign-in and level widgets, a coin particle burst, and a sign-in
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Widgets shared by the menu screens: the sign-in button, the player level and the coins.
/// </summary>
public class SharedMenusController : MonoBehaviour
{
	private static SharedMenusController _instance;
	public static SharedMenusController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SharedMenusController>();
			}
			return _instance;
		}
	}

	public GameObject signInGO;
	public GameObject levelGO;
	public Text levelLabel;
	public Image levelProgress;
	public Text coinsLabel;
	public ParticleSystem coinParticles;

	public bool signInActive
	{
		get { return signInGO.activeSelf; }
		set { signInGO.SetActive(value); }
	}

	public bool levelActive
	{
		get { return levelGO.activeSelf; }
		set { levelGO.SetActive(value); }
	}

	void Update()
	{
		float level = DataController.instance.level;
		levelLabel.text = DataController.instance.playerLevel.ToString();
		// The fractional part of level fills the bar; a level of 7.4 fills it 40%. The number
		// shown comes separately from playerLevel.
		levelProgress.fillAmount = level - Mathf.Floor(level);
		coinsLabel.text = DataController.instance.coins.ToString("N0");
	}

	public static void playCoinParticles()
	{
		instance.coinParticles.Emit(30);
	}

	public void buttonSignInClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		// Sign-in is attempted only when the player is signed out, so clicks after signing in do
		// nothing beyond the sound.
		if (!GarnodorTools.PGS.IsSignedIn)
		{
			GarnodorTools.PGS.SignIn();
		}
	}
}
