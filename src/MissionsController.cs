/*
 * Holds the fixed list of 100 missions, restores which rewards were already collected, and decides
 * whether a run meets a mission's goals. Start builds every Mission from an id, a type, a fallback
 * title, an encoded rule string and prizes, then asks DataController for each mission's collected
 * flag. Each Mission parses its rule string into a MissionRules dictionary keyed by RuleType, then
 * rewrites its title from a localized template filled with the rule values. The setters on
 * MissionRules store measured values, and GetMissionsStatus compares them against the goals.
 * DataController.currentMissionId marks progress: lower ids count as completed, and an equal id is
 * the current mission.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class MissionsController : MonoBehaviour
{
	/// <summary>
	/// Replaced in Start, and MissionsUIController.Start reads it, so that Start relies on this one
	/// having run first.
	/// </summary>
	public Mission[] missions;

	static MissionsController _instance;

	/// <summary>
	/// Looks up the scene's MissionsController on first access and caches it; stays null while no
	/// such object exists in the scene.
	/// </summary>
	public static MissionsController instance
	{
		get 
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<MissionsController>();
			}
			
			return _instance;
		}
	}

	void Start()
	{
		// Each rule string is a semicolon-separated list of index:value pairs, where the index is
		// a RuleType position. For example, "2:1;0:5000;3:1" gives TimeLeft 1, Score 5000 and
		// NitroCheck 1. Distance and ElapsedTime values are later multiplied by 1000 and 60 in
		// GetMissionsStatus. Ids run from 1 to 100 in array order, and every gold prize and
		// collected flag starts at 0 and false.
		missions = new [] { 
			new Mission(1, MissionType.Mission2, "1 km yol katet", "5:1", 100, 0, false),
			new Mission(2, MissionType.Mission1, "Yüksek hızda 4 adet araca yakın geçiş yap", "7:4", 100, 0, false),
			new Mission(3, MissionType.Mission3, "Yüksek hızda 1 adet otobüse yakın geçiş yap", "8:1", 100, 0, false),
			new Mission(4, MissionType.Mission5, "1 dk boyunca araç sür", "1:1", 100, 0, false),
			new Mission(5, MissionType.Mission6, "Ters şeritte toplamda 4 saniye araç sür", "6:4", 100, 0, false),
			new Mission(6, MissionType.Mission9, "Nitro kullanmadan 1 dk içinde 5000 skor yap", "2:1;0:5000;3:1", 200, 0, false),
			new Mission(7, MissionType.Mission7, "Yüksek hızda 1 adet polis aracına yakın geçiş yap", "9:1", 200, 0, false),
			new Mission(8, MissionType.Mission8, "Yüksek hızda frene basmadan 1 dk içinde 5 adet araca yakın geçiş yap", "2:1;7:5;4:1", 200, 0, false),
			new Mission(9, MissionType.Mission4, "10000 yüksek skor yap", "0:10000", 200, 0, false),
			new Mission(10, MissionType.Mission10, "Yüksek hızda 1 dk içinde 10 adet araca yakın geçiş yap", "2:1;7:10", 200, 0, false),
			new Mission(11, MissionType.Mission11, "Yüksek hızda 1 dk içinde 2 adet otobüse yakın geçiş yap", "2:1;8:2", 300, 0, false),
			new Mission(12, MissionType.Mission12, "Frene basmadan 5000 yüksek skor yap", "0:5000;4:1", 300, 0, false),
			new Mission(13, MissionType.Mission13, "Nitro kullanmadan 1dk da 2km yol katet ", "2:1;5:2;3:1", 300, 0, false),
			new Mission(14, MissionType.Mission14, "1 dk içinde ters şeritte toplamda 10 sn araç sür ", "2:1;6:10", 300, 0, false),
			new Mission(15, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 5 sn araç sür", "6:5;4:1", 300, 0, false),
			new Mission(16, MissionType.Mission16, "Yüksek hızda 1 dk içinde 2 polis aracına yakın geçiş yap", "2:1;9:2", 500, 0, false),
			new Mission(17, MissionType.Mission2, "2 km yol katet", "5:2", 500, 0, false),
			new Mission(18, MissionType.Mission1, "Yüksek hızda 8 adet araca yakın geçiş yap", "7:8", 500, 0, false),
			new Mission(19, MissionType.Mission3, "Yüksek hızda 2 adet otobüse yakın geçiş yap", "8:2", 500, 0, false),
			new Mission(20, MissionType.Mission5, "2 dk boyunca araç sür", "1:2", 500, 0, false),
			new Mission(21, MissionType.Mission6, "Ters şeritte toplamda 8 saniye araç sür", "6:8", 1000, 0, false),
			new Mission(22, MissionType.Mission9, "Nitro kullanmadan 2 dk içinde 10000 skor yap", "2:2;0:10000;3:1", 1000, 0, false),
			new Mission(23, MissionType.Mission7, "Yüksek hızda 2 adet polis aracına yakın geçiş yap", "9:2", 1000, 0, false),
			new Mission(24, MissionType.Mission8, "Yüksek hızda frene basmadan 2 dk içinde 10 adet araca yakın geçiş yap", "2:2;7:10;4:1", 1000, 0, false),
			new Mission(25, MissionType.Mission4, "20000 yüksek skor yap", "0:20000", 1000, 0, false),
			new Mission(26, MissionType.Mission10, "Yüksek hızda 2 dk içinde 10 adet araca yakın geçiş yap", "2:2;7:10", 1500, 0, false),
			new Mission(27, MissionType.Mission11, "Yüksek hızda 2 dk içinde 3 adet otobüse yakın geçiş yap", "2:2;8:3", 1500, 0, false),
			new Mission(28, MissionType.Mission12, "Frene basmadan 10000 yüksek skor yap", "0:10000;4:1", 1500, 0, false),
			new Mission(29, MissionType.Mission13, "Nitro kullanmadan 2dk da 3km yol katet ", "2:2;5:3;3:1", 1500, 0, false),
			new Mission(30, MissionType.Mission14, "2 dk içinde ters şeritte toplamda 15 sn araç sür ", "2:2;6:15", 1500, 0, false),
			new Mission(31, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 10 sn araç sür", "6:10;4:1", 2000, 0, false),
			new Mission(32, MissionType.Mission16, "Yüksek hızda 2 dk içinde 3 polis aracına yakın geçiş yap", "2:2;9:3", 2000, 0, false),
			new Mission(33, MissionType.Mission2, "3 km yol katet", "5:3", 2000, 0, false),
			new Mission(34, MissionType.Mission1, "Yüksek hızda 15 adet araca yakın geçiş yap", "7:15", 2000, 0, false),
			new Mission(35, MissionType.Mission3, "Yüksek hızda 3 adet otobüse yakın geçiş yap", "8:3", 2000, 0, false),
			new Mission(36, MissionType.Mission5, "3 dk boyunca araç sür", "1:3", 2250, 0, false),
			new Mission(37, MissionType.Mission6, "Ters şeritte toplamda 12 saniye araç sür", "6:12", 2250, 0, false),
			new Mission(38, MissionType.Mission9, "Nitro kullanmadan 3 dk içinde 15000 skor yap", "2:3;0:15000;3:1", 2250, 0, false),
			new Mission(39, MissionType.Mission7, "Yüksek hızda 3 adet polis aracına yakın geçiş yap", "9:3", 2250, 0, false),
			new Mission(40, MissionType.Mission8, "Yüksek hızda frene basmadan 3 dk içinde 15 adet araca yakın geçiş yap", "2:3;7:15;4:1", 2250, 0, false),
			new Mission(41, MissionType.Mission4, "30000 yüksek skor yap", "0:30000", 2500, 0, false),
			new Mission(42, MissionType.Mission10, "Yüksek hızda 3 dk içinde 15 adet araca yakın geçiş yap", "2:3;7:15", 2500, 0, false),
			new Mission(43, MissionType.Mission11, "Yüksek hızda 3 dk içinde 4 adet otobüse yakın geçiş yap", "2:3;8:4", 2500, 0, false),
			new Mission(44, MissionType.Mission12, "Frene basmadan 15000 yüksek skor yap", "0:15000;4:1", 2500, 0, false),
			new Mission(45, MissionType.Mission13, "Nitro kullanmadan 3 dk da 4km yol katet ", "2:3;5:4;3:1", 2500, 0, false),
			new Mission(46, MissionType.Mission14, "2 dk içinde ters şeritte toplamda 20 sn araç sür", "2:2;6:20", 2750, 0, false),
			new Mission(47, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 15 sn araç sür", "6:15;4:1", 2750, 0, false),
			new Mission(48, MissionType.Mission16, "Yüksek hızda 3 dk içinde 4 polis aracına yakın geçiş yap", "2:3;9:4", 2750, 0, false),
			new Mission(49, MissionType.Mission2, "4 km yol katet", "5:4", 2750, 0, false),
			new Mission(50, MissionType.Mission1, "Yüksek hızda 20 adet araca yakın geçiş yap", "7:20", 2750, 0, false),
			new Mission(51, MissionType.Mission3, "Yüksek hızda 4 adet otobüse yakın geçiş yap", "8:4", 3000, 0, false),
			new Mission(52, MissionType.Mission5, "4 dk boyunca araç sür", "1:4", 3000, 0, false),
			new Mission(53, MissionType.Mission6, "Ters şeritte toplamda 20 saniye araç sür", "6:20", 3000, 0, false),
			new Mission(54, MissionType.Mission9, "Nitro kullanmadan 4 dk içinde 20000 skor yap", "2:4;0:20000;3:1", 3000, 0, false),
			new Mission(55, MissionType.Mission7, "Yüksek hızda 4 adet polis aracına yakın geçiş yap", "9:4", 3000, 0, false),
			new Mission(56, MissionType.Mission8, "Yüksek hızda frene basmadan 4 dk içinde 20 adet araca yakın geçiş yap", "2:4;7:20;4:1", 3250, 0, false),
			new Mission(57, MissionType.Mission4, "35000 yüksek skor yap", "0:35000", 3250, 0, false),
			new Mission(58, MissionType.Mission10, "Yüksek hızda 3 dk içinde 20 adet araca yakın geçiş yap", "2:3;7:20", 3250, 0, false),
			new Mission(59, MissionType.Mission11, "Yüksek hızda 4 dk içinde 5 adet otobüse yakın geçiş yap", "2:4;8:5", 3250, 0, false),
			new Mission(60, MissionType.Mission12, "Frene basmadan 20000 yüksek skor yap", "0:20000;4:1", 3250, 0, false),
			new Mission(61, MissionType.Mission13, "Nitro kullanmadan 3 dk da 5km yol katet ", "2:3;5:5;3:1", 3500, 0, false),
			new Mission(62, MissionType.Mission14, "3 dk içinde ters şeritte toplamda 25 sn araç sür", "2:3;6:25", 3500, 0, false),
			new Mission(63, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 25 sn araç sür", "6:25;4:1", 3500, 0, false),
			new Mission(64, MissionType.Mission16, "Yüksek hızda 4 dk içinde 5 polis aracına yakın geçiş yap", "2:4;9:5", 3500, 0, false),
			new Mission(65, MissionType.Mission2, "6 km yol katet", "5:6", 3500, 0, false),
			new Mission(66, MissionType.Mission1, "Yüksek hızda 35 adet araca yakın geçiş yap", "7:35", 3750, 0, false),
			new Mission(67, MissionType.Mission3, "Yüksek hızda 7 adet otobüse yakın geçiş yap", "8:7", 3750, 0, false),
			new Mission(68, MissionType.Mission5, "6 dk boyunca araç sür", "1:6", 3750, 0, false),
			new Mission(69, MissionType.Mission6, "Ters şeritte toplamda 30 saniye araç sür", "6:30", 3750, 0, false),
			new Mission(70, MissionType.Mission9, "Nitro kullanmadan 5 dk içinde 50000 skor yap", "2:5;0:50000;3:1", 3750, 0, false),
			new Mission(71, MissionType.Mission7, "Yüksek hızda 6 adet polis aracına yakın geçiş yap", "9:6", 4000, 0, false),
			new Mission(72, MissionType.Mission8, "Yüksek hızda frene basmadan 3 dk içinde 40 adet araca yakın geçiş yap", "2:3;7:40;4:1", 4000, 0, false),
			new Mission(73, MissionType.Mission4, "50000 yüksek skor yap", "0:50000", 4000, 0, false),
			new Mission(74, MissionType.Mission10, "Yüksek hızda 5 dk içinde 60 adet araca yakın geçiş yap", "2:5;7:60", 4000, 0, false),
			new Mission(75, MissionType.Mission11, "Yüksek hızda 5 dk içinde 6 adet otobüse yakın geçiş yap", "2:5;8:6", 4000, 0, false),
			new Mission(76, MissionType.Mission12, "Frene basmadan 60000 yüksek skor yap", "0:60000;4:1", 4250, 0, false),
			new Mission(77, MissionType.Mission13, "Nitro kullanmadan 4 dk da 6km yol katet ", "2:4;5:6;3:1", 4250, 0, false),
			new Mission(78, MissionType.Mission14, "3 dk içinde ters şeritte toplamda 30 sn araç sür", "2:3;6:30", 4250, 0, false),
			new Mission(79, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 40 sn araç sür", "6:40;4:1", 4250, 0, false),
			new Mission(80, MissionType.Mission16, "Yüksek hızda 4 dk içinde 6 polis aracına yakın geçiş yap", "2:4;9:6", 4250, 0, false),
			new Mission(81, MissionType.Mission2, "7 km yol katet", "5:7", 4500, 0, false),
			new Mission(82, MissionType.Mission1, "Yüksek hızda 40 adet araca yakın geçiş yap", "7:40", 4500, 0, false),
			new Mission(83, MissionType.Mission3, "Yüksek hızda 8 adet otobüse yakın geçiş yap", "8:8", 4500, 0, false),
			new Mission(84, MissionType.Mission5, "7 dk boyunca araç sür", "1:7", 4500, 0, false),
			new Mission(85, MissionType.Mission6, "Ters şeritte toplamda 35 saniye araç sür", "6:35", 4500, 0, false),
			new Mission(86, MissionType.Mission9, "Nitro kullanmadan 5 dk içinde 60000 skor yap", "2:5;0:60000;3:1", 5000, 0, false),
			new Mission(87, MissionType.Mission7, "Yüksek hızda 7 adet polis aracına yakın geçiş yap", "9:7", 5000, 0, false),
			new Mission(88, MissionType.Mission8, "Yüksek hızda frene basmadan 4 dk içinde 50 adet araca yakın geçiş yap", "2:4;7:50;4:1", 5000, 0, false),
			new Mission(89, MissionType.Mission4, "60000 yüksek skor yap", "0:60000", 5000, 0, false),
			new Mission(90, MissionType.Mission10, "Yüksek hızda 5 dk içinde 65 adet araca yakın geçiş yap", "2:5;7:65", 5000, 0, false),
			new Mission(91, MissionType.Mission11, "Yüksek hızda 5 dk içinde 7 adet otobüse yakın geçiş yap", "2:5;8:7", 7500, 0, false),
			new Mission(92, MissionType.Mission12, "Frene basmadan 70000 yüksek skor yap", "0:70000;4:1", 7500, 0, false),
			new Mission(93, MissionType.Mission13, "Nitro kullanmadan 4 dk da 7km yol katet ", "2:4;5:7;3:1", 7500, 0, false),
			new Mission(94, MissionType.Mission14, "4 dk içinde ters şeritte toplamda 40 sn araç sür", "2:4;6:40", 7500, 0, false),
			new Mission(95, MissionType.Mission15, "Frene basmadan ters şeritte toplamda 45 sn araç sür", "6:45;4:1", 7500, 0, false),
			new Mission(96, MissionType.Mission16, "Yüksek hızda 4 dk içinde 7 polis aracına yakın geçiş yap", "2:4;9:7", 10000, 0, false),
			new Mission(97, MissionType.Mission2, "8 km yol katet", "5:8", 10000, 0, false),
			new Mission(98, MissionType.Mission1, "Yüksek hızda 45 adet araca yakın geçiş yap", "7:45", 10000, 0, false),
			new Mission(99, MissionType.Mission3, "Yüksek hızda 10 adet otobüse yakın geçiş yap", "8:10", 20000, 0, false),
			new Mission(100, MissionType.Mission5, "8 dk boyunca araç sür", "1:8", 25000, 0, false),
			};

		// Overwrites the false collected flag from each constructor with the saved state, so
		// DataController.instance must be available when Start runs.
		for(int i=0; i<missions.Length; i++)
		{
			missions[i].isCollected = DataController.instance.getIsMissionRewardCollected(missions[i].id);
		}
	}

	/// <summary>
	/// Searches linearly by id instead of indexing, so it does not depend on ids matching array
	/// positions; returns null when no mission has that id.
	/// </summary>
	public Mission GetMissionById(int Id)
	{
		for(int i=0; i<missions.Length; i++)
		{
			if(missions[i].id == Id)
			{
				return missions[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the mission whose id equals DataController's currentMissionId, the one the list offers
	/// to play; returns null when that id matches no mission.
	/// </summary>
	public Mission GetCurrentMission()
	{
		int id = DataController.instance.currentMissionId;

		for(int i=0; i<missions.Length; i++)
		{
			if(missions[i].id == id)
			{
				return missions[i];
			}
		}

		return null;
	}

	/// <summary>
	/// A mission counts as completed when its id is below currentMissionId. With currentMissionId 5
	/// and only mission 2 collected, missions 1, 3 and 4 are counted, giving 3.
	/// </summary>
	public int GetUncollectedRewardsCount()
	{
		int count = 0;
		
		for(int i=0; i<missions.Length; i++)
		{
			if(missions[i].id < DataController.instance.currentMissionId && !missions[i].isCollected)
			{
				count++;
			}
		}

		return count;
	}

	public int GetNumMissions()
	{
		return missions.Length;
	}

	/// <summary>
	/// One mission: its id, type, title, prizes, collected flag and parsed goals.
	/// </summary>
	public class Mission
	{
		public int id;
		public MissionType type;
		public string title;
		public int prizeCoin;
		public int prizeGold;
		public bool isCollected;
		/// <summary>
		/// Initialized before the constructor body runs, so ParseRules can add to it.
		/// </summary>
		public MissionRules rules = new MissionRules();
		/// <summary>
		/// The string parameter rules shadows the field, so ParseRules receives the encoded string
		/// while it writes into the field. The Title argument survives only if the formatting in
		/// TranslateTitle throws.
		/// </summary>
		public Mission(int Id, MissionType Type, string Title, string rules, int PrizeCoin, int PrizeGold, bool IsCollected)
		{
			id = Id;
			type = Type;
			title = Title;
			prizeCoin = PrizeCoin;
			prizeGold = PrizeGold;
			isCollected = IsCollected;

			// Rules must be parsed before the title is translated, because the title template is
			// filled from the rule values.
			ParseRules(rules);
			TranslateTitle();
		}

		/// <summary>
		/// Splits on ';' into pairs and on ':' into index and value. A segment without exactly one
		/// colon is skipped, a non-numeric part makes int.Parse throw, and a repeated index makes
		/// Dictionary.Add throw. The index is cast to RuleType without a range check.
		/// </summary>
		void ParseRules(string Rules)
		{
			foreach(string value in Rules.Split(';'))
			{
				string[] items = value.Split(':');
				if(items.Length == 2)
				{
					rules.AddRule((RuleType)(int.Parse(items[0])), int.Parse(items[1]));
				}
			}
		}

		/// <summary>
		/// Builds the localization key from the numeric type, so Mission9 gives "mission9". The
		/// translation is then formatted with the rule values as {0}, {1} and so on, in the order
		/// the dictionary enumerates them.
		/// </summary>
		void TranslateTitle()
		{
			string translatedTitle = I2.Loc.LocalizationManager.GetTermTranslation("mission"+(int)type, false);
			List<string> ruleValues = new List<string>();
			foreach(KeyValuePair<RuleType, int> pair in rules.GetRulesArray()) {
				ruleValues.Add(rules.GetRuleValue(pair.Key).ToString());
			}
			// String.Format throws when the template is null or refers to more arguments than
			// there are rules. The error is written to the console, and title keeps the value
			// given to the constructor.
			try {
				title = String.Format(translatedTitle, ruleValues.ToArray());	
			}
			catch (Exception err) {
				Console.WriteLine(err);
			}
		}
		
		public MissionRules GetRules()
		{
			return rules;
		}
    }

	/// <summary>
	/// Goal thresholds per RuleType, plus the measured values of a run, which the setters fill in
	/// and GetMissionsStatus checks.
	/// </summary>
	public class MissionRules
	{
		int score;
		int elapsedTime;
		int timeLeft;
		int nitroUsed;
		int brakeUsed;
		int distance;
		int wrongLaneTime;
		int totalNearPassCount;
		int nearPassBusCount;
		int nearPassPoliceCount;

		/// <summary>
		/// Maps each goal type to its threshold. A type absent from the map, or present with a
		/// value of 0 or less, sets no goal in GetMissionsStatus.
		/// </summary>
		Dictionary<RuleType, int> rules = new Dictionary<RuleType, int>();
			
		public MissionRules()
		{
		}

		/// <summary>
		/// Throws on a type that is already present, since Dictionary.Add does not overwrite;
		/// SetRuleValue replaces the value instead.
		/// </summary>
		public void AddRule(RuleType type, int value)
		{
			rules.Add(type, value);
		}

		/// <summary>
		/// Returns the live dictionary, so changes made through it alter this mission's goals.
		/// </summary>
		public Dictionary<RuleType, int> GetRulesArray()
		{
			return rules;
		}

		public void SetRuleValue(RuleType type, int value)
		{
			rules[type] = value;
		}

		/// <summary>
		/// Returns 0 for a type with no rule, the same value that GetMissionsStatus treats as no
		/// goal.
		/// </summary>
		public int GetRuleValue(RuleType type)
		{
			if(rules.ContainsKey(type)) { return rules[type]; }
			return 0;
		}

		public bool IsRuleExist(RuleType type)
		{
			return rules.ContainsKey(type);
		}

		/// <summary>
		/// Failure is checked first, over every rule, so a violated constraint outranks unmet
		/// goals. A NitroCheck or BrakeCheck rule fails once its measured flag is 1, and a TimeLeft
		/// rule fails once timeLeft drops below 0. The second pass returns Unfinished at the first
		/// positive goal not yet reached. Only when none remains is the mission Finished, and an
		/// empty rule set is Finished at once.
		/// </summary>
		public MissionStatus GetMissionsStatus()
		{
			foreach(KeyValuePair<RuleType, int> pair in rules)
			{
				if(pair.Value > 0)
				{
					if((pair.Key == RuleType.NitroCheck && nitroUsed == 1) ||
						(pair.Key == RuleType.BrakeCheck && brakeUsed == 1) ||
						(pair.Key == RuleType.TimeLeft && timeLeft < 0) )
					{
						return MissionStatus.Failed;
					}
				}
			}

			foreach(KeyValuePair<RuleType, int> pair in rules)
			{		
				if(pair.Value > 0)
				{
					if(pair.Key == RuleType.NitroCheck && pair.Value == nitroUsed)
					{
						return MissionStatus.Unfinished;
					}

					if(pair.Key == RuleType.BrakeCheck && pair.Value == brakeUsed)
					{
						return MissionStatus.Unfinished;
					}

					// Goals are met at equality: a Score goal of 5000 with score 5000 passes this
					// check.
					if(pair.Key == RuleType.Score && pair.Value > score)
					{
						return MissionStatus.Unfinished;
					}

					// ElapsedTime goals are scaled by 60 before the comparison; a goal of 2 needs
					// elapsedTime of at least 120.
					if(pair.Key == RuleType.ElapsedTime && pair.Value*60 > elapsedTime)
					{
						return MissionStatus.Unfinished;
					}

					if(pair.Key == RuleType.TimeLeft && timeLeft < 0)
					{
						return MissionStatus.Unfinished;
					}

					// Distance goals are scaled by 1000; a goal of 3 needs distance of at least
					// 3000.
					if(pair.Key == RuleType.Distance && pair.Value*1000 > distance)
					{
						return MissionStatus.Unfinished;
					}

					if(pair.Key == RuleType.WrongLaneTime && pair.Value > wrongLaneTime)
					{
						return MissionStatus.Unfinished;
					}
					
					if(pair.Key == RuleType.TotalNearPassCount && pair.Value > totalNearPassCount)
					{
						return MissionStatus.Unfinished;
					}

					if(pair.Key == RuleType.NearPassBusCount && pair.Value > nearPassBusCount)
					{
						return MissionStatus.Unfinished;
					}

					if(pair.Key == RuleType.NearPassPoliceCount && pair.Value > nearPassPoliceCount)
					{
						return MissionStatus.Unfinished;
					}
				}
			}

			return MissionStatus.Finished;
		}

		/// <summary>
		/// The setters only store values; nothing is evaluated until GetMissionsStatus is called.
		/// </summary>
		public void SetScore(int Score)
		{
			score = Score;
		}

		public void SetElapsedTime(int ElapsedTime)
		{
			elapsedTime = ElapsedTime;
		}

		public void SetTimeLeft(int TimeLeft)
		{
			timeLeft = TimeLeft;
		}

		/// <summary>
		/// nitroUsed and brakeUsed act as flags: GetMissionsStatus fails a mission that has the
		/// matching check rule when the value is 1.
		/// </summary>
		public void SetNitroUsed(int NitroUsed)
		{
			nitroUsed = NitroUsed;
		}

		public void SetBrakeUsed(int BrakeUsed)
		{
			brakeUsed = BrakeUsed;
		}

		public void SetTotalNearPassCount(int TotalNearPassCount)
		{
			totalNearPassCount = TotalNearPassCount;
		}

		public void SetDistance(int Distance)
		{
			distance = Distance;
		}

		public void SetWrongLaneTime(int WrongLaneTime)
		{
			wrongLaneTime = WrongLaneTime;
		}

		public void SetNearPassBusCount(int NearPassBusCount)
		{
			nearPassBusCount = NearPassBusCount;
		}

		public void SetNearPassPoliceCount(int NearPassPoliceCount)
		{
			nearPassPoliceCount = NearPassPoliceCount;
		}
    }

    /// <summary>
    /// The numeric values form the localization key in TranslateTitle, so renumbering changes which
    /// translation each mission loads.
    /// </summary>
    public enum MissionType { Mission1 = 1, Mission2 = 2, Mission3 = 3, Mission4 = 4, Mission5 = 5, Mission6 = 6, Mission7 = 7, Mission8 = 8, Mission9 = 9, Mission10 = 10,
    	Mission11 = 11, Mission12 = 12, Mission13 = 13, Mission14 = 14, Mission15 = 15, Mission16 = 16 };

    public enum MissionStatus { Finished, Unfinished, Failed };

    /// <summary>
    /// The rule strings in Start refer to these members by position, from Score at 0 to
    /// NearPassPoliceCount at 9. Reordering or inserting members changes how every rule string
    /// parses.
    /// </summary>
    public enum RuleType { Score, ElapsedTime, TimeLeft, NitroCheck, BrakeCheck, Distance, WrongLaneTime, TotalNearPassCount, NearPassBusCount, NearPassPoliceCount,  };

}
