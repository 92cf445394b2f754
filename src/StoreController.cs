/*
 * The store opens on the free tab, which is rebuilt on each display: one button for each offer
 * type that the synced data lists and the player has not completed, except MAIL. Clicking an offer
 * opens its URL, marks it completed, adds its coins, plays coin feedback, rebuilds the tab if it
 * is visible and raises offersChanged. Buy buttons only show a purchases-unavailable popup with an
 * OK button.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The store: free offers from the synced data (each pays its coins once) and the paid coin packs,
/// which stay unpaid here.
/// </summary>
public class StoreController : MonoBehaviour
{
	private static StoreController _instance;
	public static StoreController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<StoreController>();
			}
			return _instance;
		}
	}

	public static event Action offersChanged;

	public GameObject container;
	public GameObject freeTab;
	public GameObject paidTab;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		container.SetActive(true);
		tabFreeClicked();
	}

	public void hide(bool clicked)
	{
		if (clicked)
		{
			MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		}
		container.SetActive(false);
	}

	public void tabFreeClicked()
	{
		freeTab.SetActive(true);
		paidTab.SetActive(false);
		// Clearing first keeps repeated displays and rebuilds after a claim from stacking
		// duplicate buttons.
		PopupController.removeButtons(freeTab);
		foreach (FreeOfferType type in Enum.GetValues(typeof(FreeOfferType)))
		{
			FreeOffer offer = getOfferWithType(type);
			// the mail offer is the startup invite popup's
			if (offer != null && type != FreeOfferType.MAIL)
			{
				// An offer of type RATE worth 500 coins is labelled "RATE +500". offer is declared
				// inside the loop, so each button's lambda keeps its own offer.
				PopupController.addButton(freeTab, type + " +" + offer.offerData.coins.ToString("N0"), () => buttonOfferClicked(offer));
			}
		}
	}

	public void tabPaidClicked()
	{
		freeTab.SetActive(false);
		paidTab.SetActive(true);
	}

	/// <summary>
	/// Every buy button (coin packs, starter pack, tickets) ends here: purchases stay unpaid.
	/// </summary>
	public static void buttonBuyClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		PopupController.display(I2.Loc.ScriptLocalization.warning, I2.Loc.ScriptLocalization.purchasesunavailable);
		PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
	}

	public FreeOffer getOfferWithType(FreeOfferType type)
	{
		// Returns null for a completed offer or when the synced data has no offer list. Find takes
		// the first entry of the type, so any later entries of that type are ignored.
		if (DataController.instance.isOfferCompleted(type) || ApplicationController.instance.syncedData.offers == null)
		{
			return null;
		}
		FreeOfferData data = ApplicationController.instance.syncedData.offers.Find(o => o.type == type);
		return data != null ? new FreeOffer(data) : null;
	}

	public void buttonOfferClicked(FreeOffer offer)
	{
		FreeOfferType type = offer.offerData.type;
		// A button left over from before the rebuild pays nothing on a second click. Completion is
		// checked here and set before the coins are added.
		if (DataController.instance.isOfferCompleted(type))
		{
			return;
		}
		Application.OpenURL(offer.offerData.url);
		DataController.instance.setOfferCompleted(type, true);
		DataController.instance.addCoins(offer.offerData.coins, DataController.CoinTransactionType.FREEOFFER);
		MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
		SharedMenusController.playCoinParticles();
		// The tab is rebuilt only when it is visible; otherwise the next display rebuilds it.
		if (freeTab.activeInHierarchy)
		{
			tabFreeClicked();
		}
		if (offersChanged != null)
		{
			offersChanged();
		}
	}

	public void displayFacebookPage()
	{
		Application.OpenURL("https://www.facebook.com/" + Constants.facebookPage);
	}

	public IEnumerator hideLoadingController()
	{
		// Waits one second of scaled game time. The caller must start this method with
		// StartCoroutine for it to run.
		yield return new WaitForSeconds(1f);
		LoadingController.hide();
	}
}
