/*
 * Runs a daily reward streak window. The calendar day from UnbiasedTime is compared with the
 * stored next bonus date to decide whether a reward can be claimed, which streak day it is, or
 * whether the streak resets to day 1 after a missed day. calculateBonus sets the shared
 * nextBonusDayNumber and canClaim fields, which its callers read right after calling it.
 * updateDays fills four panels, refreshed once a second while open. A claim stores the new streak
 * day and the next date in DataController, pays coins and tickets, then hides the window and runs
 * the next startup action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// Serves both as one panel's UI references and as a reward amount; bonusForDay creates instances
/// with only coins and tickets set.
/// </summary>
[System.Serializable]
public class DailyBonus
{
	public UnityEngine.UI.Text dayLabel;
	public int coins;
	public int tickets;
	
	public Text giftLabel;
	public GameObject giftTicketSmall;
	public GameObject giftTicketBig;
	public GameObject giftTicketMultiple;
	public GameObject giftCoinSmall;
	public GameObject giftCoinBig;
	public GameObject claimButtonGO;
	public GameObject waitGO;
	public GameObject claimedGO;
	public Text waitTimeLeftLabel;
}

public class DailyBonusController : MonoBehaviour 
{
	// instance
	private static DailyBonusController _instance;
	public static DailyBonusController instance 
	{
		get 
		{
			// If no DailyBonusController exists in the scene, _instance stays null and the search
			// is repeated on the next access.
			if (_instance == null)
			{
				_instance = FindObjectOfType<DailyBonusController>();
			}
			
			return _instance;
		}
	}

	// serialize fields
	public GameObject container;
	public List<DailyBonus> dailyBonuses;

	// private
	private float lastUpdate;
	private int nextBonusDayNumber;
	private bool canClaim;

	public static bool isOpen {
		get {
			return instance.container.activeSelf;
		}
	}

	// Use this for initialization
	void Start () 
	{
		updateDays();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// check if we need to update again
		if (isOpen && lastUpdate < Time.time - 1)
		{
			lastUpdate = Time.time;
			updateDays();
		}
	}

	public static bool canClaimBonus 
	{
		get 
		{
			// Reading this property can write to DataController, because calculateBonus resets the
			// streak when a day has been missed.
			instance.calculateBonus();
			return instance.canClaim;
		}
	}

	public void buttonClaimNowClicked()
	{
		calculateBonus();
		
		// check if can claim
		if (canClaim)
		{
			// just update daily bonus date
			DataController.instance.lastClaimedDailyBonusDayNumber = nextBonusDayNumber;
			// The next date is midnight of the following calendar day, so the next claim opens at
			// the start of tomorrow, not 24 hours after this claim.
			DataController.instance.nextBonusDate = UnbiasedTime.Instance.Now().Date.AddDays(1);
			
			// provide the rewards
			DailyBonus b = bonusForDay(nextBonusDayNumber);
			DataController.instance.addCoins(b.coins, DataController.CoinTransactionType.DAILYBONUS);
			DataController.instance.tickets += b.tickets;
			
			// recalculate the days and update gui
			updateDays();
			
			// close the window
			hide();
			
			// sound
			if (b.coins > 0)
			{
				MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
				SharedMenusController.playCoinParticles();
			}

			if (b.tickets > 0)
			{
				MenuController.playTicketParticles(b.tickets);
			}
		}
	}

	private void calculateBonus()
	{
		// check if we need to reset
		if (UnbiasedTime.Instance.Now().Date == DataController.instance.nextBonusDate.Date)
		{
			nextBonusDayNumber = DataController.instance.lastClaimedDailyBonusDayNumber + 1;
			canClaim = true;
		}
		else if (UnbiasedTime.Instance.Now().Date < DataController.instance.nextBonusDate.Date)
		{
			canClaim = false;
			nextBonusDayNumber = DataController.instance.lastClaimedDailyBonusDayNumber + 1;
		}
		else if (UnbiasedTime.Instance.Now().Date > DataController.instance.nextBonusDate.Date)
		{
			// reset to first day
			nextBonusDayNumber = 1;
			
			// just update reset
			DataController.instance.nextBonusDate = UnbiasedTime.Instance.Now().Date;
			DataController.instance.lastClaimedDailyBonusDayNumber = 0;
			
			canClaim = true;
		}
	}

	private void updateDays()
	{
		// calculate next bunus
		calculateBonus();
		
		// update GUI
		
		// start day number
		int startDay = Mathf.Max(nextBonusDayNumber-1, 1);
		int panelIndex = 0;
		for (int day = startDay; day < startDay + 4; day++)
		{
			DailyBonus b = dailyBonuses[panelIndex];
			DailyBonus db = bonusForDay(day);
			
			// set day label 
			b.dayLabel.text = string.Format(ScriptLocalization.day, day);
			
			// set rewards
			string rewardText = string.Empty;
			if (db.tickets > 0)
			{
				rewardText += string.Format(ScriptLocalization.bonus_ticket, db.tickets);
				
				// Icon choice: several tickets show the multiple icon, one ticket alongside coins
				// shows the small one, and one ticket alone shows the big one. So day 1 gets the
				// big icon, days 2 and 3 the small one, and day 4 onward the multiple one.
				if (db.tickets > 1)
				{
					b.giftTicketMultiple.SetActive(true);
					b.giftTicketSmall.SetActive(false);
					b.giftTicketBig.SetActive(false);
				}
				else if (db.coins > 0)
				{
					b.giftTicketMultiple.SetActive(false);
					b.giftTicketSmall.SetActive(true);
					b.giftTicketBig.SetActive(false);
				}
				else
				{
					b.giftTicketMultiple.SetActive(false);
					b.giftTicketSmall.SetActive(false);
					b.giftTicketBig.SetActive(true);
				}
			}
			else
			{
				b.giftTicketMultiple.SetActive(false);
				b.giftTicketSmall.SetActive(false);
				b.giftTicketBig.SetActive(false);
			}
			
			
			if (db.coins > 0)
			{
				// Only amounts above 2000 get the big coin icon, so day 2's 2000 shows the small
				// one and day 3 onward the big one.
				if (db.coins > 2000)
				{
					b.giftCoinBig.SetActive(true);
					b.giftCoinSmall.SetActive(false);
				}
				else
				{
					b.giftCoinSmall.SetActive(true);
					b.giftCoinBig.SetActive(false);
				}
				// The localized coin text is wrapped in a rich-text color tag, and N0 adds group
				// separators for the current culture, e.g. 7,000.
				rewardText += string.Format("\n<color=\"#ffd800\">" + ScriptLocalization.bonus_coin + "</color>", db.coins.ToString("N0"));
			}
			else
			{
				b.giftCoinSmall.SetActive(false);
				b.giftCoinBig.SetActive(false);
			}
			b.giftLabel.text = rewardText;
			
			// check if this is the next day
			if (day == nextBonusDayNumber && canClaim)
			{
				b.claimButtonGO.SetActive(true);
				b.claimedGO.SetActive(false);
				b.waitGO.SetActive(false);
			}
			else if (day < nextBonusDayNumber)
			{
				b.claimButtonGO.SetActive(false);
				b.claimedGO.SetActive(true);
				b.waitGO.SetActive(false);
			}
			else
			{
				// Panel k days after the next claim counts down to nextBonusDate plus k days. Days
				// are folded into hours, so a wait of almost two days reads 47:59:59 instead of
				// wrapping at 24.
				DateTime until = DataController.instance.nextBonusDate.Date.AddDays(day - nextBonusDayNumber);
				TimeSpan ts = until - UnbiasedTime.Instance.Now();
				
				b.claimButtonGO.SetActive(false);
				b.claimedGO.SetActive(false);
				b.waitGO.SetActive(true);
				
				b.waitTimeLeftLabel.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);
			}
			

			
			panelIndex ++;
		}
		
	}

	// get bonus for a given day number
	private DailyBonus bonusForDay(int daynumber)
	{
		// Days 1 to 3 have fixed rewards, and every day from 4 on pays 7000 coins and 2 tickets,
		// so the reward stops growing however long the streak runs.
		DailyBonus db = new DailyBonus();
		if (daynumber == 1)
		{
			db.coins = 0;
			db.tickets = 1;
		}
		else if (daynumber == 2)
		{
			db.coins = 2000;
			db.tickets = 1;
		}
		else if (daynumber == 3)
		{
			db.coins = 5000;
			db.tickets = 1;
		}
		else
		{
			db.coins = 7000;
			db.tickets = 2;
		}
		return db;
	}

	// show/hide the gui
	public IEnumerator displayDelayed()
	{
		yield return new WaitForEndOfFrame();
		container.SetActive(true);
	}
	
	// static show
	public static void display()
	{
		instance.StartCoroutine(instance.displayDelayed());
	}
	
	// hide the dialog
	public void buttonCloseClicked() 
	{
		// play ui click sound
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		hide();
	}
	
	public void hide() 
	{
		// Every close, whether after a claim or from the close button, continues the menu's
		// startup action sequence.
		container.SetActive(false);
		
		// execute next startup action
		MenuController.executeNextStartupAction();
	}
}
