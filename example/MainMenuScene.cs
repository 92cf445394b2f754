// The scene "mainmenu": one object per menu controller, screens closed, buttons labelled; the engine fills the rest.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Many widgets are not built here: after EngineHost.Fill runs on a controller, the code reads its
/// filled fields, reparents them, labels them and turns them into buttons, so every field used
/// after a Fill call must hold an object by then.
/// </summary>
public static class MainMenuScene
{
	// holds the daily bonus panels so the engine fills their widgets
	public class DayPanels : MonoBehaviour
	{
		/// <summary>
		/// Filled by EngineHost.Fill, then copied in this order, day1 to day4, into the daily bonus
		/// list.
		/// </summary>
		public DailyBonus day1, day2, day3, day4;
	}

	public static void Build()
	{
		EnsureAppObject();

		MenuController menu = new GameObject("MenuController").AddComponent<MenuController>();
		// Must run before the next line, which reads containerGO from the filled controller.
		EngineHost.Fill(menu);
		Transform play = menu.containerGO.transform;
		// Both play buttons call one handler: PLAY NOW passes false and MULTIPLAYER passes true.
		Btn(play, "PLAY NOW", () => menu.buttonPlaynowClicked(false));
		// The free-coins badge is moved under the multiplayer button, and the bonus game button
		// gets the free-ticket badge the same way.
		Under(Btn(play, "MULTIPLAYER", () => menu.buttonPlaynowClicked(true)).transform, menu.freeCoinsForMultiplayerGO);
		Btn(play, "SETTINGS", menu.buttonSettingsClicked);
		Under(Btn(play, "BONUS GAME", menu.buttonBonusGameClicked).transform, menu.freeTicketGO);
		Btn(play, "HIGH SCORES", menu.buttonHighScoresClicked);
		Btn(play, "ACHIEVEMENTS", menu.buttonAchievementsClicked);
		// MakeButton turns the filled icon objects into buttons in place; the Under call then
		// moves these icons, with the four social icons, into the play container.
		MakeButton(menu.missionsIconGO, "MISSIONS", menu.buttonMissionsClicked);
		MakeButton(menu.questsIconGO, "QUESTS", menu.buttonQuestsClicked);
		MakeButton(menu.freeCarIconGO, "FREE BIKE", menu.buttonFreeCarClicked);
		Under(play, menu.missionsIconGO, menu.questsIconGO, menu.freeCarIconGO, menu.rateIconGO, menu.likeIconGO, menu.plusOneIconGO, menu.gameOfferIconGO);
		Under(menu.missionsIconGO.transform, menu.missionsNotificationCount);
		MakeButton(menu.dailyBonusIconGO, "DAILY BONUS", menu.buttonDailyBonusClicked);
		MakeButton(menu.starterPackIconGO, "STARTER PACK", menu.buttonStarterPackClicked);
		MakeButton(menu.watchAndEarnIconGO, "WATCH AND EARN", menu.buttonWatchAndEarnClicked);
		MakeButton(menu.rateIconGO, "RATE US", menu.buttonRateUsClicked);
		MakeButton(menu.likeIconGO, "LIKE", menu.buttonLikeClicked);
		MakeButton(menu.plusOneIconGO, "+1", menu.buttonPlusOneClicked);
		MakeButton(menu.gameOfferIconGO, "GAME OFFER", menu.buttonGameOfferClicked);
		// The rate, like, +1 and game-offer icons start hidden; the other icons keep whatever
		// active state Fill gave them.
		foreach (GameObject icon in new[] { menu.rateIconGO, menu.likeIconGO, menu.plusOneIconGO, menu.gameOfferIconGO })
		{
			icon.SetActive(false);
		}
		// Each social icon holds a coins badge, which in turn holds its label; the game offer
		// holds its image and coins label directly.
		Under(menu.rateIconGO.transform, menu.rateIconCoinsGO);
		Under(menu.rateIconCoinsGO.transform, menu.rateIconCoinsLabel.gameObject);
		Under(menu.likeIconGO.transform, menu.likeIconCoinsGO);
		Under(menu.likeIconCoinsGO.transform, menu.likeIconCoinsLabel.gameObject);
		Under(menu.plusOneIconGO.transform, menu.plusOneIconCoinsGO);
		Under(menu.plusOneIconCoinsGO.transform, menu.plusOneIconCoinsLabel.gameObject);
		Under(menu.gameOfferIconGO.transform, menu.gameOfferImageGO.gameObject, menu.gameOfferCoinsLabel.gameObject);
		Under(menu.freeCoinsForMultiplayerGO.transform, menu.freeCoinsForMultiplayerLabel.gameObject);
		// These texts are new children; the missions count starts empty and the logo shows
		// Constants.appName.
		Add<Text>("label", menu.freeTicketGO.transform).text = "FREE TICKET";
		Add<Text>("count", menu.missionsNotificationCount.transform);
		Add<Text>("label", menu.logoGO.transform).text = Constants.appName;

		BuildGarage();
		// The garage camera controller goes onto the camera the menu controller was filled with.
		menu.menuCamera.gameObject.AddComponent<GarageCameraController>();

		SharedMenusController shared = new GameObject("SharedMenusController").AddComponent<SharedMenusController>();
		EngineHost.Fill(shared);
		MakeButton(shared.signInGO, "SIGN IN", shared.buttonSignInClicked);
		// The level label and progress are moved into levelGO.
		shared.levelLabel.transform.SetParent(shared.levelGO.transform, false);
		shared.levelProgress.transform.SetParent(shared.levelGO.transform, false);

		// Panel<T> makes the controller's own object and sets its public container field to a
		// closed child.
		DailyBonusController daily = Panel<DailyBonusController>();
		Transform box = daily.container.transform;
		// The four day panels come from filling a DayPanels component on a "days" child of the
		// daily box, and the controller's list is then built from them.
		DayPanels days = Add<DayPanels>("days", box);
		EngineHost.Fill(days);
		daily.dailyBonuses = new List<DailyBonus> { days.day1, days.day2, days.day3, days.day4 };
		foreach (DailyBonus b in daily.dailyBonuses)
		{
			// All four claim buttons call the same handler with no day argument; each day also
			// gets a CLAIMED label, and its countdown label is moved into its wait object.
			MakeButton(b.claimButtonGO, "CLAIM", daily.buttonClaimNowClicked);
			Add<Text>("label", b.claimedGO.transform).text = "CLAIMED";
			b.waitTimeLeftLabel.transform.SetParent(b.waitGO.transform, false);
		}
		Btn(box, "CLOSE", daily.buttonCloseClicked);

		MissionsUIController missions = Panel<MissionsUIController>();
		// The missions list lies two levels below the container, in scrollView then scrollContent,
		// and the controller keeps the object that holds the GridLayoutGroup.
		missions.scrollContent = Add<GridLayoutGroup>("scrollContent", Go("scrollView", missions.container.transform).transform).gameObject;
		Btn(missions.container.transform, "CLOSE", missions.buttonCloseClicked);

		// The console lists roots in creation order, so building the shared overlays here puts
		// them between the missions and store screens in that listing.
		AddOverlays();

		StoreController store = Panel<StoreController>();
		box = store.container.transform;
		Btn(box, "FREE COINS", store.tabFreeClicked);
		Btn(box, "BUY COINS", store.tabPaidClicked);
		// Closing the store passes true to hide.
		Btn(box, "CLOSE", () => store.hide(true));
		store.freeTab = Go("freeTab", box);
		// The free tab starts active and the paid tab inactive.
		store.paidTab = Go("paidTab", box, false);
		// The coin pack, starter pack and ticket purchases all go to the same static
		// StoreController handler.
		Btn(store.paidTab.transform, "COIN PACK", StoreController.buttonBuyClicked);

		PromotionController promotion = Panel<PromotionController>();
		box = promotion.container.transform;
		promotion.titleLabel = Add<Text>("title", box);
		promotion.textLabel = Add<Text>("text", box);
		Btn(box, "OPEN", promotion.buttonOpenClicked);
		Btn(box, "CLOSE", promotion.buttonCloseClicked);

		HighlightController highlight = Panel<HighlightController>();
		box = highlight.container.transform;
		highlight.ring = Go("ring", box).GetComponent<RectTransform>();
		highlight.titleLabel = Add<Text>("title", box);
		highlight.descriptionLabel = Add<Text>("description", box);
		Btn(box, "OK", highlight.buttonCloseClicked);

		LevelMenuController levels = Panel<LevelMenuController>();
		box = levels.container.transform;
		foreach (string level in new[] { "village", "desert", "city", "winter" })
		{
			// Each button is named and labelled with the upper-case level, while the lambda passes
			// the lower-case name: CITY calls buttonLevelClicked("city").
			Btn(box, level.ToUpperInvariant(), () => levels.buttonLevelClicked(level));
		}
		Btn(box, "BACK", levels.buttonBackClicked);

		ModeSelectController modes = Panel<ModeSelectController>();
		box = modes.container.transform;
		Btn(box, "ONE WAY", modes.buttonOneWayClicked);
		Btn(box, "TWO WAY", modes.buttonTwoWayClicked);
		Btn(box, "TIME ATTACK", modes.buttonTimeAttackClicked);
		Btn(box, "FREE RIDE", modes.buttonFreeRideClicked);
		Btn(box, "BACK", modes.buttonBackClicked);

		MultiPlayerRoomsController rooms = Panel<MultiPlayerRoomsController>();
		box = rooms.container.transform;
		Add<Text>("title", box).text = "ROOMS";
		rooms.coinsLabel = Add<Text>("coins", box);
		rooms.roomList = Go("rooms", box).transform;
		Btn(box, "BACK", rooms.ButtonBackClicked);

		MultiPlayerMatchingController matching = Panel<MultiPlayerMatchingController>();
		box = matching.container.transform;
		matching.roomLabel = Add<Text>("room", box);
		matching.statusLabel = Add<Text>("status", box);
		Btn(box, "BACK", matching.ButtonBackClicked);

		ExitController exit = Panel<ExitController>();
		box = exit.container.transform;
		Add<Text>("message", box).text = "Exit the game?";
		// These labels come from I2 localization strings, and because Btn names each object after
		// its label, the object names follow the language too.
		Btn(box, I2.Loc.ScriptLocalization.no, exit.buttonNoClicked);
		Btn(box, I2.Loc.ScriptLocalization.yes, exit.buttonYesClicked);

		InviteController invite = Panel<InviteController>();
		box = invite.container.transform;
		invite.titleLabel = Add<Text>("title", box);
		invite.descriptionLabel = Add<Text>("description", box);
		invite.codeLabel = Add<Text>("code", box);
		Btn(box, "INVITE", invite.buttonInviteClicked);
		Btn(box, "CLOSE", invite.buttonCloseClicked);

		StarterPackController starter = Panel<StarterPackController>();
		box = starter.container.transform;
		starter.coinsLabel = Add<Text>("coins", box);
		starter.timeLeftLabel = Add<Text>("timeLeft", box);
		Btn(box, "BUY", StoreController.buttonBuyClicked);
		Btn(box, "CLOSE", starter.buttonCloseClicked);

		TicketStoreController tickets = Panel<TicketStoreController>();
		box = tickets.container.transform;
		tickets.ticketsLabel = Add<Text>("tickets", box);
		Btn(box, "BUY TICKETS", StoreController.buttonBuyClicked);
		Btn(box, "CLOSE", tickets.buttonCloseClicked);

		MiniGameController mini = Panel<MiniGameController>();
		box = mini.container.transform;
		Add<Text>("title", box).text = "Bonus Game";
		mini.ticketsLabel = Add<Text>("tickets", box);
		mini.prizeLabel = Add<Text>("prize", box);
		Btn(box, "PLAY", mini.buttonPlayClicked);
		Btn(box, "BACK", mini.buttonBackClicked);

		ShareController share = Panel<ShareController>();
		box = share.container.transform;
		share.titleLabel = Add<Text>("title", box);
		Btn(box, "SHARE", share.buttonShareClicked);
		Btn(box, "CLOSE", share.buttonPictureCloseClicked);
	}

	// The popup, loading and settings screens, which both scenes hold.
	public static void AddOverlays()
	{
		PopupController popup = Panel<PopupController>();
		Transform box = popup.container.transform;
		popup.titleLabel = Add<Text>("title", box);
		popup.messageLabel = Add<Text>("message", box);
		// The popup's button container is left empty here.
		popup.buttonContainer = Go("buttons", box);

		LoadingController loading = Panel<LoadingController>();
		Add<Text>("label", loading.container.transform).text = "Loading...";

		SettingsController settings = Panel<SettingsController>();
		box = settings.container.transform;
		settings.qualityLabel = Add<Text>("quality", box);
		// LOW, MEDIUM and HIGH pass quality indexes 0, 1 and 2.
		Btn(box, "LOW", () => settings.buttonQualityClicked(0));
		Btn(box, "MEDIUM", () => settings.buttonQualityClicked(1));
		Btn(box, "HIGH", () => settings.buttonQualityClicked(2));
		settings.controlLabel = Add<Text>("control", box);
		Btn(box, "TILT", () => settings.buttonControlClicked(ControlMode.TILT));
		Btn(box, "TOUCH", () => settings.buttonControlClicked(ControlMode.TOUCH));
		Btn(box, "CLOSE", settings.buttonCloseClicked);
	}

	public static void EnsureAppObject()
	{
		// Guards on the static instance; the missions and menu sound controllers ride on the same
		// object, so they are added only together with a new application controller.
		if (ApplicationController.instance != null)
		{
			return;
		}
		GameObject app = new GameObject("ApplicationController");
		app.AddComponent<ApplicationController>();
		app.AddComponent<MissionsController>();
		app.AddComponent<MenuSoundController>();
	}

	static void BuildGarage()
	{
		GarageController garage = new GameObject("GarageController").AddComponent<GarageController>();
		// Colours and tires share one item prefab and decals use their own; all are loaded before
		// Fill runs.
		garage.carColorPrefab = garage.carTirePrefab = Resources.Load<GameObject>("UI/GarageItem");
		garage.carDecalPrefab = Resources.Load<GameObject>("UI/GarageDecalItem");
		EngineHost.Fill(garage);
		// the garage's widgets live in its screen, except the bike's stand
		Transform screen = garage.containerGO.transform;
		// Every direct child of the garage object moves into its screen except the screen itself
		// and carContainer.
		foreach (Transform child in garage.transform)
		{
			if (child != screen && child != garage.carContainer)
			{
				child.SetParent(screen, false);
			}
		}
		// The screen and the next and previous arrows start hidden.
		garage.containerGO.SetActive(false);
		garage.nextCarGO.SetActive(false);
		garage.previousCarGO.SetActive(false);
		MakeButton(garage.nextCarGO, "NEXT BIKE", garage.buttonNextCarClicked);
		MakeButton(garage.previousCarGO, "PREVIOUS BIKE", garage.buttonPreviousCarClicked);
		MakeButton(garage.buyButtonGO, "BUY", garage.buttonBuyClicked);
		MakeButton(garage.cancelButtonGO, "CANCEL", garage.buttonCancelClicked);
		MakeButton(garage.nextButtonGO, "NEXT", garage.buttonNextClicked);
		// MenuController.instance is read at click time, not when the button is built.
		MakeButton(garage.backButtonGO, "BACK", () => MenuController.instance.buttonGarageBackClicked());
		garage.shareIcon.transform.SetParent(garage.shareIconGO.transform, false);
		// The share icon becomes the share button after being moved under shareIconGO;
		// ShareController.display is a static handler.
		MakeButton(garage.shareIcon.gameObject, "SHARE BIKE", ShareController.display);
		garage.purchasePrice.transform.SetParent(garage.purchasePriceContainerGO.transform, false);
		garage.levelLockLabel.transform.SetParent(garage.levelLockContainerGO.transform, false);
		garage.testDriveText.transform.SetParent(garage.testDriveGO.transform, false);

		Tab(garage, garage.colorsTab, GarageTabType.Color, "PAINT");
		Tab(garage, garage.decalsTab, GarageTabType.Decal, "STICKERS");
		Tab(garage, garage.tiresTab, GarageTabType.Tires, "TIRES");
		Tab(garage, garage.upgradesTab, GarageTabType.Upgrades, "UPGRADES");
		// Only the decal and tire tabs get an "items" child.
		Go("items", garage.decalsTab.container.transform);
		Go("items", garage.tiresTab.container.transform);
		// the upgrade prices sit in the upgrades tab, one button per stat
		Transform upgrades = garage.upgradesTab.container.transform;
		// Type.GetFields returns public fields, so every public field whose name starts with
		// "upgrade", other than the tab and the upgrades button, is moved into the upgrades tab. A
		// GameObject moves directly; any other value is cast to Component, so a field of another
		// type throws InvalidCastException and a null value throws NullReferenceException.
		foreach (FieldInfo f in typeof(GarageController).GetFields())
		{
			if (f.Name.StartsWith("upgrade") && f.Name != "upgradesTab" && f.Name != "upgradesButtonGO")
			{
				object v = f.GetValue(garage);
				(v is GameObject g ? g.transform : ((Component)v).transform).SetParent(upgrades, false);
			}
		}
		// One button per stat, named in upper case, passes the lower-case stat name: NITRO calls
		// buttonUpgradeClicked("nitro").
		foreach (string stat in new[] { "maxSpeed", "acceleration", "handling", "braking", "nitro" })
		{
			Btn(upgrades, stat.ToUpperInvariant(), () => garage.buttonUpgradeClicked(stat));
		}
	}

	static void Tab(GarageController garage, GarageTab tab, GarageTabType type, string label)
	{
		// Closes the tab's container and highlight; the button object is copied to a local so the
		// lambda passes this tab's own button to tabClicked.
		tab.type = type;
		tab.container.SetActive(false);
		tab.highlight.SetActive(false);
		GameObject button = tab.button;
		MakeButton(button, label, () => garage.tabClicked(button));
	}

	// an object of type T with its container, closed
	static T Panel<T>() where T : MonoBehaviour
	{
		T c = new GameObject(typeof(T).Name).AddComponent<T>();
		// T needs a public field named container that takes a GameObject; GetField returns null
		// when there is none, and the SetValue call then throws.
		typeof(T).GetField("container").SetValue(c, Go("container", c.transform, false));
		return c;
	}

	static void Under(Transform parent, params GameObject[] children)
	{
		foreach (GameObject child in children)
		{
			// SetParent with false keeps each child's local transform.
			child.transform.SetParent(parent, false);
		}
	}

	static GameObject Go(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// The object is named after its label, so a button's path ends in its label text, which the
	/// console's click command can match.
	/// </summary>
	static Button Btn(Transform parent, string label, UnityAction action)
	{
		return MakeButton(Go(label, parent), label, action);
	}

	static Button MakeButton(GameObject go, string label, UnityAction action)
	{
		// Unlike GameScene's Btn, no Image or target graphic is added; the label goes on a child
		// named "label".
		Button button = go.AddComponent<Button>();
		Add<Text>("label", go.transform).text = label;
		button.onClick.AddListener(action);
		return button;
	}
}
