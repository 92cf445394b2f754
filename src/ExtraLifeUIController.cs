using UnityEngine;
using UnityEngine.UI;

// The continue offer after a crash: a ticket, a rewarded ad, or no; it declines itself when the countdown runs out.
public class ExtraLifeUIController : MonoBehaviour
{
	private static ExtraLifeUIController _instance;
	public static ExtraLifeUIController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ExtraLifeUIController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text ticketsLabel;
	public Text countdownLabel;
	public GameObject ticketButtonGO;
	public GameObject watchButtonGO;
	public float duration = 5f;

	private float endTime;
	private bool rewarded;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		// unscaled time, so the offer runs out even if the game is slowed or frozen
		endTime = Time.realtimeSinceStartup + duration;
		ticketsLabel.text = DataController.instance.tickets.ToString();
		ticketButtonGO.SetActive(DataController.instance.tickets > 0);
		if (!GarnodorTools.Mediation.IsRewardedReady())
		{
			GarnodorTools.Mediation.RequestRewarded();
		}
		watchButtonGO.SetActive(GarnodorTools.Mediation.IsRewardedReady());
		updateCountdown();
		container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	void Update()
	{
		if (!container.activeSelf)
		{
			return;
		}
		watchButtonGO.SetActive(GarnodorTools.Mediation.IsRewardedReady());
		if (updateCountdown() <= 0)
		{
			decline();
		}
	}

	private float updateCountdown()
	{
		float left = Mathf.Max(0f, endTime - Time.realtimeSinceStartup);
		countdownLabel.text = Mathf.CeilToInt(left).ToString();
		return left;
	}

	public void buttonTicketClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (DataController.instance.tickets <= 0)
		{
			return;
		}
		hide();
		GameController.instance.playerContinuesWithTicket();
	}

	public void buttonWatchClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (!GarnodorTools.Mediation.IsRewardedReady())
		{
			GarnodorTools.Mediation.RequestRewarded();
			return;
		}
		hide();
		rewarded = false;
		GarnodorManager.mediationRewardedCompleteEvent += rewardedComplete;
		GarnodorManager.mediationRewardedClosedEvent += rewardedClosed;
		GarnodorTools.Mediation.DisplayRewarded();
	}

	public void buttonNoClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		decline();
	}

	private void decline()
	{
		hide();
		GameController.instance.playerDoesntContinueWithTicket();
	}

	private void rewardedComplete(string reward)
	{
		GarnodorManager.mediationRewardedCompleteEvent -= rewardedComplete;
		rewarded = true;
		GameController.instance.playerContinuesWithWatchAndEarn();
	}

	private void rewardedClosed()
	{
		GarnodorManager.mediationRewardedCompleteEvent -= rewardedComplete;
		GarnodorManager.mediationRewardedClosedEvent -= rewardedClosed;
		// an ad closed before its end gives no continue
		if (!rewarded)
		{
			GameController.instance.playerDoesntContinueWithTicket();
		}
	}
}
