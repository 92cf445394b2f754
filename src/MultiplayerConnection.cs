using UnityEngine;
using System;
using System.Collections;
using Common;

/// <summary>
/// A multiplayer room: its bet in coins and the race's target distance in kilometres.
/// </summary>
[Serializable]
public class RoomType
{
	public string Name;
	public int Bet;
	public float TargetDistance;
}

/// <summary>
/// A bike as multiplayer sends it: model, looks and upgraded stats.
/// </summary>
[Serializable]
public class MultiPlayerCarData
{
	public string CarModel;
	public int ColorID;
	public int DecalID;
	public int TireID;
	public float MaxSpeed;
	public float Braking;
	public float Handling;
	public float Acceleration;
	public float Nitro;

	public MultiPlayerCarData()
	{
	}

	public MultiPlayerCarData(string model, int colorIndex, int decalIndex, int tireIndex, float maxSpeed, float braking, float handling, float acceleration, float nitro)
	{
		CarModel = model;
		ColorID = colorIndex;
		DecalID = decalIndex;
		TireID = tireIndex;
		MaxSpeed = maxSpeed;
		Braking = braking;
		Handling = handling;
		Acceleration = acceleration;
		Nitro = nitro;
	}
}

/// <summary>
/// Talks to the game's server for multiplayer: finds a saved race to ride against, asks for a
/// rematch and saves this player's race. Lives on an object kept across scenes.
/// </summary>
public class MultiplayerConnection : MonoBehaviour
{
	public static bool isConnected;
	public static RoomType SelectedRoomType;
	public static MultiPlayerCarData OpponentCarData;
	public static MultiPlayerCarData CarData;
	public static GameData GameData;
	public static bool IsRematchRequested;

	static MultiplayerConnection _instance;

	// The connection monitor's unanswered ping counts as a server call too.
	static MultiplayerConnection ()
	{
		GarnodorManager.connectivityChangedEvent += (bool nowConnected) => isConnected = nowConnected;
	}

	public static MultiplayerConnection Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject ("MultiplayerConnection");
				DontDestroyOnLoad (go);
				_instance = go.AddComponent<MultiplayerConnection> ();
			}
			return _instance;
		}
	}

	public IEnumerator FindGame (Action<bool, GameData> callback)
	{
		return askForGame (false, callback);
	}

	/// <summary>
	/// Asks the same opponent again after giving them two seconds to accept; a request cancelled
	/// meanwhile (IsRematchRequested cleared) gets no answer.
	/// </summary>
	public IEnumerator RematchOpponent (Action<bool, GameData> callback)
	{
		IsRematchRequested = true;
		float until = Time.realtimeSinceStartup + 2f;
		while (Time.realtimeSinceStartup < until) {
			yield return null;
		}
		yield return askForGame (true, callback);
	}

	IEnumerator askForGame (bool isRematch, Action<bool, GameData> callback)
	{
		WWWForm form = newForm ();
		if (isRematch) {
			form.AddField ("opponent_id", GameData.Opponent.Id);
		}
		WWW www = new WWW (Constants.urlMultiplayerFindGame, form);
		yield return www;

		isConnected = string.IsNullOrEmpty (www.error);
		if (isRematch && !IsRematchRequested) {
			yield break;
		}
		IsRematchRequested = false;
		if (!isConnected) {
			callback (false, null);
			yield break;
		}
		GameData = JsonUtility.FromJson<GameData> (www.text);
		OpponentCarData = GameData.Car;
		callback (true, GameData);
	}

	/// <summary>
	/// Sends this player's race (samples, events, bike and looks, room, result) to the server.
	/// against is the race ridden against (null: the current one).
	/// </summary>
	public void SaveGame (Action<bool> onDone, GameData against, bool isWin, bool isFinished)
	{
		GameData race = new GameData ();
		race.IsPlayer1 = (against ?? GameData).IsPlayer1;
		race.Car = CarData;
		race.MultiplayerData.CarData = GameController.multiplayerDataCar;
		race.MultiplayerData.Events = GameController.multiplayerDataEvents;

		WWWForm form = newForm ();
		form.AddField ("result", isWin ? 1 : 0);
		// Only a race recorded to its finish can be ridden against later.
		form.AddField ("finished", isFinished && GameController.isRecording ? 1 : 0);
		form.AddField ("race", JsonUtility.ToJson (race));
		StartCoroutine (post (form, onDone));
	}

	IEnumerator post (WWWForm form, Action<bool> onDone)
	{
		WWW www = new WWW (Constants.urlMultiplayerSaveGame, form);
		yield return www;
		isConnected = string.IsNullOrEmpty (www.error);
		if (onDone != null) {
			onDone (isConnected);
		}
	}

	static WWWForm newForm ()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("user_id", DataController.instance.user_id);
		form.AddField ("pass", DataController.instance.pass);
		form.AddField ("room", SelectedRoomType.Name);
		return form;
	}
}
