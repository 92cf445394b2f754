using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class StarterPack
{
	public int duration = 3 * 86400;
	public int coins = 20000;
}

[Serializable]
public class Promotion
{
	public string title;
	public string text;
	public string url;
}

[Serializable]
public class FreeOfferData
{
	public FreeOfferType type;
	public int coins;
	public string appIcon;
	public string url;
}

// Settings the game's server can change; the defaults hold until it answers.
[Serializable]
public class SyncedData
{
	public bool multiplayerEnabled = true;
	public int multiplayerCarLimit = 2;
	public int freeCoinsForMultiplayer = 5000;
	public float rematchMaxDiff = 10f;
	public float rematchPercent = 50f;
	public int emailBatchInterval = 86400;
	public bool newVersion = false;
	public StarterPack starterPack = new StarterPack();
	public Promotion promotion;
	public List<FreeOfferData> offers = new List<FreeOfferData>();
	public List<RoomType> rooms = new List<RoomType>();
}

[Serializable]
public class SyncAnswer
{
	public int user_id;
	public string pass;
	public SyncedData syncedData;
}

// Lives on the app object that is kept across scenes: the car list, the choices for the next
// race and the synced settings.
public class ApplicationController : MonoBehaviour
{
	[Serializable]
	class CarList
	{
		public List<CarData> cars;
	}

	public static GameType gameType = GameType.RACE;
	public static LaneType laneType = LaneType.FOURLANES;
	public static string selectedLevel = "village";
	public static string selectedCar;
	public static bool shouldForwardToStore;
	public static bool shouldForwardToRooms;

	static ApplicationController _instance;

	public static ApplicationController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ApplicationController>();
			}
			return _instance;
		}
	}

	public List<CarData> cars;
	public SyncedData syncedData = new SyncedData();

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		loadCars();

		DataController data = DataController.instance;
		data.launchCount++;
		if (data.installTimeStamp == 0)
		{
			data.installTimeStamp = Utilities.currentTimestamp;
		}
		if (selectedCar == null)
		{
			selectedCar = data.lastSelectedCarModel;
		}
		// A program start waits here for the server's answer, as a loading screen does, so that the
		// first menu's Start reads the synced settings.
		sync();
	}

	void loadCars()
	{
		cars = JsonUtility.FromJson<CarList>(Resources.Load<TextAsset>("cars").text).cars;
		for (int i = 0; i < cars.Count; i++)
		{
			CarData car = cars[i];
			car.index = i;
			setIndexes(car.availableColors);
			setIndexes(car.availableDecals);
			setIndexes(car.availableTires);
		}
	}

	static void setIndexes(GarageItem[] items)
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].index = i;
		}
	}

	// Sends the player's id to the server and takes the settings it answers; on a failure the
	// current settings stay.
	void sync()
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", DataController.instance.user_id);
		form.AddField("pass", DataController.instance.pass);
		form.AddField("versionCode", Constants.versionCode);
		WWW www = new WWW(Constants.urlSync, form);
		while (!www.isDone)
		{
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("sync failed: " + www.error);
			return;
		}
		SyncAnswer answer = JsonUtility.FromJson<SyncAnswer>(www.text);
		if (answer.user_id != 0)
		{
			DataController.instance.user_id = answer.user_id;
			DataController.instance.pass = answer.pass;
		}
		if (answer.syncedData != null)
		{
			syncedData = answer.syncedData;
		}
	}

	public static CarData getCarWithModel(string model)
	{
		return instance.cars.Find(car => car.model == model);
	}

	public static void cacheInterstitial()
	{
		GarnodorTools.Mediation.CacheInterstitial();
	}

	public static void displayInterstitial()
	{
		GarnodorTools.Mediation.ShowInterstitial();
	}

	public static void displayBanner()
	{
		GarnodorTools.Mediation.ShowBanner();
	}

	public static void hideBanner()
	{
		GarnodorTools.Mediation.HideBanner();
	}
}
