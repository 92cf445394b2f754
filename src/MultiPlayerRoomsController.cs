using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// The multiplayer rooms screen: one button per room of the synced data (name, bet, distance).
/// </summary>
public class MultiPlayerRoomsController : MonoBehaviour
{
	private static MultiPlayerRoomsController _instance;
	public static MultiPlayerRoomsController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MultiPlayerRoomsController> ();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Transform roomList;
	public Text coinsLabel;

	public static bool isOpen {
		get { return instance.container.activeSelf; }
	}

	public static void Hide ()
	{
		instance.container.SetActive (false);
	}

	public void Display ()
	{
		MenuController.menuState = MenuState.ROOMSELECT;
		for (int i = roomList.childCount - 1; i >= 0; i--) {
			Destroy (roomList.GetChild (i).gameObject);
		}
		List<RoomType> rooms = ApplicationController.instance.syncedData.rooms;
		for (int i = 0; rooms != null && i < rooms.Count; i++) {
			int index = i;
			GameObject go = new GameObject (rooms [i].Name);
			go.transform.SetParent (roomList, false);
			go.AddComponent<Button> ().onClick.AddListener (() => RoomClicked (index));
			GameObject label = new GameObject ("label");
			label.transform.SetParent (go.transform, false);
			label.AddComponent<Text> ().text = rooms [i].Name + "  " + rooms [i].Bet.ToString ("N0") + "  " + rooms [i].TargetDistance + " km";
		}
		coinsLabel.text = DataController.instance.coins.ToString ("N0");
		container.SetActive (true);
		GarnodorTools.Analytics.LogScreen ("Multiplayer Rooms");
	}

	public void RoomClicked (int index)
	{
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		RoomType room = ApplicationController.instance.syncedData.rooms [index];
		if (room.Bet > DataController.instance.coins) {
			PopupController.display (ScriptLocalization.warning, ScriptLocalization.notenoughcoinsforroom);
			PopupController.addButton (ScriptLocalization.no, null, PopupButtonColor.GRAY);
			PopupController.addButton (ScriptLocalization.yes, () => StoreController.instance.display (), PopupButtonColor.YELLOW);
			return;
		}
		MultiplayerConnection.SelectedRoomType = room;
		Hide ();
		MenuController.menuState = MenuState.MATCHING;
		MultiPlayerMatchingController.instance.Display ();
	}

	public void ButtonBackClicked ()
	{
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		Hide ();
		MenuController.menuState = MenuState.CARSELECT;
		MenuController.instance.displayActiveScreen ();
	}
}
