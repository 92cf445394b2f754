/*
 * Offers a continue after a crash and hands the choice to GameController: a ticket continues at
 * once, a rewarded ad continues only when the mediation's complete event arrives, and no ends the
 * run. The ad path subscribes to the complete and closed events and clears rewarded first, so the
 * closed handler can tell whether the ad's complete event came first.
 */
using UnityEngine;
using UnityEngine.UI;

// The continue offer after a crash: a ticket, a rewarded ad, or no.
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
	public GameObject ticketButtonGO;
	public GameObject watchButtonGO;

	private bool rewarded;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		ticketsLabel.text = DataController.instance.tickets.ToString();
		ticketButtonGO.SetActive(DataController.instance.tickets > 0);
		if (!GarnodorTools.Mediation.IsRewardedReady())
		{
			GarnodorTools.Mediation.RequestRewarded();
		}
		// The watch button follows the ad's readiness at this moment only, and its visibility is
		// set only here, so a request made just above does not make the button appear later on its
		// own.
		watchButtonGO.SetActive(GarnodorTools.Mediation.IsRewardedReady());
		container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	public void buttonTicketClicked()
	{
		// A hidden dialog ignores the tap, so a second tap cannot continue twice or spend a second
		// ticket.
		if (!isOpen || DataController.instance.tickets <= 0)
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		GameController.instance.playerContinuesWithTicket();
	}

	public void buttonWatchClicked()
	{
		if (!isOpen || !GarnodorTools.Mediation.IsRewardedReady())
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		rewarded = false;
		GarnodorManager.mediationRewardedCompleteEvent += rewardedComplete;
		GarnodorManager.mediationRewardedClosedEvent += rewardedClosed;
		GarnodorTools.Mediation.DisplayRewarded();
	}

	public void buttonNoClicked()
	{
		if (!isOpen)
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		GameController.instance.playerDoesntContinueWithTicket();
	}

	private void rewardedComplete(string reward)
	{
		// Only the complete handler is removed here; the closed handler stays subscribed and
		// removes both when the ad closes, and removing a handler that is already gone does
		// nothing.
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
