/*
 * Runs the ticket bonus game: each play spends one ticket, adds a prize drawn at random from
 * prizes, and shows it; with no tickets left, the ticket store opens instead.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bonus game: each play spends a ticket and wins one of the coin prizes at random.
/// </summary>
public class MiniGameController : MonoBehaviour
{
	private static MiniGameController _instance;
	public static MiniGameController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MiniGameController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text ticketsLabel;
	public Text prizeLabel;
	public int[] prizes = { 100, 250, 500, 1000, 2500, 5000 };

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		prizeLabel.text = string.Empty;
		container.SetActive(true);
	}

	void Update()
	{
		// The label is rewritten every frame, so tickets bought in the store or spent here show
		// without a separate refresh.
		ticketsLabel.text = string.Format(I2.Loc.ScriptLocalization.bonus_ticket, DataController.instance.tickets);
	}

	public void buttonPlayClicked()
	{
		if (DataController.instance.tickets <= 0)
		{
			TicketStoreController.display();
			return;
		}
		// The ticket is spent before the prize is drawn; the check above keeps the count from
		// going below zero.
		DataController.instance.tickets -= 1;
		// Random.Range with int bounds excludes the maximum, so the index runs from 0 to
		// prizes.Length - 1 and each prize is equally likely.
		int prize = prizes[Random.Range(0, prizes.Length)];
		DataController.instance.addCoins(prize, DataController.CoinTransactionType.DAILYBONUS);
		prizeLabel.text = "+" + string.Format(I2.Loc.ScriptLocalization.bonus_coin, prize.ToString("N0"));
		MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
		SharedMenusController.playCoinParticles();
	}

	public void buttonBackClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		container.SetActive(false);
		MenuController.instance.displayActiveScreen();
	}
}
