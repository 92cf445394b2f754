using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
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
	public GameObject freeOffersContainer;
	public GameObject packsContainer;
	public int[] packCoins = { 25000, 60000, 150000, 400000 };

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		container.SetActive(true);
		tabFreeClicked();
		GarnodorTools.Analytics.LogScreen("Store");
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
		clear(freeOffersContainer);
		foreach (FreeOfferType type in Enum.GetValues(typeof(FreeOfferType)))
		{
			FreeOffer offer = getOfferWithType(type);
			if (offer != null && type != FreeOfferType.MAIL)
			{
				addRow(freeOffersContainer, type + " +" + offer.offerData.coins.ToString("N0"), () => buttonOfferClicked(offer));
			}
		}
	}

	public void tabPaidClicked()
	{
		freeTab.SetActive(false);
		paidTab.SetActive(true);
		clear(packsContainer);
		for (int i = 0; i < packCoins.Length; i++)
		{
			int index = i;
			addRow(packsContainer, string.Format(I2.Loc.ScriptLocalization.bonus_coin, packCoins[i].ToString("N0")), () => buttonPackClicked(index));
		}
	}

	public void buttonPackClicked(int index)
	{
		// purchases stay unpaid: nothing is granted
		PopupController.display(I2.Loc.ScriptLocalization.warning, "Purchases are not available.");
		PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
	}

	public FreeOffer getOfferWithType(FreeOfferType type)
	{
		if (DataController.instance.isOfferCompleted(type) || ApplicationController.instance.syncedData.offers == null)
		{
			return null;
		}
		foreach (FreeOfferData data in ApplicationController.instance.syncedData.offers)
		{
			if (data.type == type)
			{
				return new FreeOffer(data);
			}
		}
		return null;
	}

	public void buttonOfferClicked(FreeOffer offer)
	{
		FreeOfferType type = offer.offerData.type;
		if (DataController.instance.isOfferCompleted(type))
		{
			return;
		}
		Application.OpenURL(offer.offerData.url);
		// the done flag of RATE and FBLIKE is offerRateCompleted and offerFacebookCompleted
		DataController.instance.setOfferCompleted(type, true);
		DataController.instance.addCoins(offer.offerData.coins, DataController.CoinTransactionType.FREEOFFER);
		MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
		SharedMenusController.playCoinParticles();
		GarnodorTools.Analytics.LogEvent("Store", "Free Offer", type.ToString());
		if (isOpen && freeTab.activeSelf)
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
		yield return new WaitForSeconds(1f);
		LoadingController.hide();
	}

	private static void clear(GameObject parent)
	{
		for (int i = parent.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(parent.transform.GetChild(i).gameObject);
		}
	}

	private static void addRow(GameObject parent, string label, UnityAction action)
	{
		GameObject go = Utilities.AddChild(parent, Resources.Load("UI/PopupButton") as GameObject);
		go.name = label;
		go.transform.Find("label").GetComponent<Text>().text = label;
		go.GetComponent<Button>().onClick.AddListener(action);
	}
}
