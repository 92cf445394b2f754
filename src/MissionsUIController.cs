/*
 * Builds the scrollable mission list from MissionsController's missions and launches the chosen
 * mission. Start creates one panel per mission and sets its title, prize, number, check icon and
 * play button from where its id stands relative to DataController.currentMissionId. Update keeps
 * the grid cells matched to the viewport width. A play click sets ApplicationController's game
 * settings and loads the game scene on a random level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MissionsUIController : MonoBehaviour
{
	public GameObject container;
	public GameObject scrollContent;

	public Sprite spriteGrayButtonDisabled;
	public Sprite spriteGrayButton;
	public Sprite spriteYellowButton;
	public Texture scrollTexture;

	float last_time;

	static MissionsUIController _instance;

	public static MissionsUIController instance
	{
		get 
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<MissionsUIController>();
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Reports whether the panel's container is active; displayDelayed and hide switch it.
	/// </summary>
	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	void Update()
	{
		// Resizes at most once every 0.2 seconds of Time.time instead of every frame.
		if(Time.time-last_time > 0.2)
		{
			ResizeScrollWidth();
			last_time = Time.time;
		}
	}

	/// <summary>
	/// Sets each grid cell to the viewport width minus 20, with a fixed height of 75.1; a viewport
	/// 400 wide gives cells 380 wide.
	/// </summary>
	void ResizeScrollWidth()
	{
		float width = scrollContent.transform.parent.GetComponent<RectTransform>().rect.width;		
		scrollContent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(width-20, 75.1f);
	}

	void Start()
	{
		int currentMissionId = DataController.instance.currentMissionId;

		MissionsController.Mission[] missions = MissionsController.instance.missions;
		ResizeScrollWidth();
		for(int i=0; i<missions.Length; i++)
		{
			GameObject missionItem = Instantiate(Resources.Load("UI/MissionPanelItem") as GameObject) as GameObject;
			
			Transform buttonPlay = missionItem.transform.Find("buttonPlay");
			
			missionItem.transform.Find("title").GetComponent<Text>().text = missions[i].title;
			
			missionItem.transform.Find("awardPanel/amount").GetComponent<Text>().text = missions[i].prizeCoin.ToString();
			
			// Copied into a per-iteration local because the for-loop variable i is shared across
			// iterations, and a lambda capturing it would read its final value when clicked.
			int missionId = missions[i].id;
			buttonPlay.GetComponent<Button>().onClick.AddListener(() => {
				buttonMissionsPlayClicked(missionItem, missionId);
			});
			
			Image iconCheckImage = missionItem.transform.Find("iconCheck").GetComponent<Image>();
			
			// Missions below the current id are completed, with the check shown and play hidden.
			// Missions above it are locked, with both hidden, so only the current mission keeps a
			// play button. With currentMissionId 5, mission 3 shows a check, mission 5 a play
			// button and mission 7 neither.
			bool iconCheckEnabled = false;
			if(currentMissionId > missions[i].id)
			{
				iconCheckEnabled = true;
			}
			
			iconCheckImage.enabled = iconCheckEnabled;
			buttonPlay.gameObject.SetActive(!iconCheckEnabled);
			
			if(currentMissionId < missions[i].id)
			{
				buttonPlay.gameObject.SetActive(false);
				iconCheckImage.enabled = false;
			}
			
			RawImage bg = missionItem.GetComponent<RawImage>();
			// Only the current mission gets the scroll texture and an enabled ScrollRawImage; the
			// others get a plain dark background.
			if(currentMissionId == missions[i].id)
			{
				bg.texture = scrollTexture;
				bg.color = new Color32(41,41,41, 255);
				missionItem.GetComponent<ScrollRawImage>().enabled = true;
			}
			else
			{
				bg.texture = null;
				bg.color = new Color32(42,42,42, 255);
				missionItem.GetComponent<ScrollRawImage>().enabled = false;
			}
			
			missionItem.transform.Find("iconAreaLeft/number").GetComponent<Text>().text = missions[i].id.ToString();
			
			// SetParent keeps the world transform by default, so local position and scale are
			// reset afterwards to give the grid a unit-scale item.
			missionItem.transform.SetParent(scrollContent.transform);
			missionItem.transform.localPosition = Vector3.zero;
			missionItem.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	public IEnumerator displayDelayed()
	{
		yield return new WaitForEndOfFrame();
		container.SetActive(true);
	}

	/// <summary>
	/// Runs the coroutine on the scene instance, so the container becomes active only at the end of
	/// the current frame.
	/// </summary>
	public static void display()
	{
		instance.StartCoroutine(instance.displayDelayed());
	}
	
	public void buttonCloseClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
	}
	
	/// <summary>
	/// Missions with a WrongLaneTime rule are played on two lanes, and all others on four. An
	/// unknown id does nothing.
	/// </summary>
	public void buttonMissionsPlayClicked(GameObject missionObj, int missionId)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		MissionsController.Mission mission = MissionsController.instance.GetMissionById(missionId);
		
		if(mission != null)
		{
			hide();
			
			MissionsController.MissionRules rules = mission.GetRules();
			
			LaneType laneType = LaneType.FOURLANES;
			if(rules.IsRuleExist(MissionsController.RuleType.WrongLaneTime))
			{
				laneType = LaneType.TWOLANES;
			}
			
			ApplicationController.gameType = GameType.MISSIONS;
			ApplicationController.laneType  = laneType;
			
			LoadingController.display();
			MenuSoundController.stopMenuMusic();

			string[] levels = { "village", "desert", "city", "winter" };
			System.Random random = new System.Random();
			// The upper bound of Random.Next is exclusive, so every one of the four levels can be picked.
			ApplicationController.selectedLevel = levels[random.Next(0,levels.Length)];

			Application.LoadLevel("game");
		}
	}
	
	public void hide()
	{
		container.SetActive(false);
	}
}
