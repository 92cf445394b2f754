/*
 * Holds the enums the controllers share and GarageTab, which is serializable so its fields can be
 * set in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum GameType { RACE, MISSIONS, TIME_ATTACK, FREE_RIDE, MULTIPLAYER }

public enum LaneType { FOURLANES, TWOLANES }

public enum GameStatus { STARTING, INGAME, PAUSED, GAMEOVER }

public enum CarStatus { NORMAL, CRASHED }

public enum CollisionType { LEFT, RIGHT, BACK }

public enum ControlMode { TILT, TOUCH }

public enum TaskAfterSignIn { NONE, DISPLAYLEADERBOARDS, DISPLAYACHIEVEMENTS, DISPLAYQUEST, MULTIPLAYER }

/// <summary>
/// Each member's value indexes SoundController.clips, so a new member needs a clip at the same
/// position.
/// </summary>
public enum AudioType { UI_CLICK, UI_PURCHASE, UI_WRENCH, UI_SPRAY, UI_STICKER, UI_CLOCK, UI_HIGHSCORE, COIN_COUNTING, AUDIENCE_WIN }

public enum PopupButtonColor { GRAY, YELLOW }

public enum MenuState { PLAYNOWSCREEN, CARSELECT, LEVELSELECT, MODESELECT, ROOMSELECT, MATCHING, INGAME }

public enum CameraType { PLAYNOW, GARAGE, TIRE }

public enum CameraMode { CHASE_CAM, HOOD, BACK }

public enum GarageTabType { Color, Decal, Tires, Upgrades }

/// <summary>
/// StoreController walks these members in declared order, which is the order of the free tab's
/// buttons; it skips MAIL.
/// </summary>
public enum FreeOfferType { RATE, FBLIKE, PLUSONE, APP, MAIL }

[Serializable]
public class GarageTab
{
	public GarageTabType type;
	public GameObject button;
	public GameObject container;
	public GameObject highlight;
	public Image icon;
}
