/*
 * Rebuilds the room list on every display from the synced rooms, one button with a text label per
 * room, and sends a tapped room to the matching screen if the player's coins cover its bet,
 * otherwise offers the store. The coin balance is read once per display.
 */
using UnityEngine;
using UnityEngine.UI;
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
		// Old buttons are destroyed so that repeated displays don't add a second set; Destroy
		// takes effect at the end of the frame.
		for (int i = roomList.childCount - 1; i >= 0; i--) {
			Destroy (roomList.GetChild (i).gameObject);
		}
		foreach (RoomType room in ApplicationController.instance.syncedData.rooms) {
			GameObject go = new GameObject (room.Name);
			go.transform.SetParent (roomList, false);
			go.AddComponent<Button> ().onClick.AddListener (() => RoomClicked (room));
			GameObject label = new GameObject ("label");
			label.transform.SetParent (go.transform, false);
			label.AddComponent<Text> ().text = room.Name + "  " + room.Bet.ToString ("N0") + "  " + room.TargetDistance + " km";
		}
		coinsLabel.text = DataController.instance.coins.ToString ("N0");
		container.SetActive (true);
	}

	void RoomClicked (RoomType room)
	{
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		// A bet equal to the balance is allowed: a player with 1,000 coins can enter a 1,000-coin
		// room.
		if (room.Bet > DataController.instance.coins) {
			PopupController.display (ScriptLocalization.warning, ScriptLocalization.notenoughcoinsforroom);
			PopupController.addButton (ScriptLocalization.no, null, PopupButtonColor.GRAY);
			PopupController.addButton (ScriptLocalization.yes, () => StoreController.instance.display (), PopupButtonColor.YELLOW);
			return;
		}
		// The room is stored before the matching screen opens, because that screen's Display reads
		// it for its label and its search.
		MultiplayerConnection.SelectedRoomType = room;
		Hide ();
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
