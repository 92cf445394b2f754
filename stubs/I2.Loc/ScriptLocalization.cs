// Stand-in for the I2 Localization library: ScriptLocalization, one property per term the game reads, each looked up in the terms file.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		static string Get(string term) { return LocalizationManager.GetTermTranslation(term, false); }

		public static string areyousuretorestart => Get("areyousuretorestart");
		public static string askforreview => Get("askforreview");
		public static string askforreviewtitle => Get("askforreviewtitle");
		public static string bonus_coin => Get("bonus_coin");
		public static string bonus_game => Get("bonus_game");
		public static string bonus_ticket => Get("bonus_ticket");
		public static string cancel => Get("cancel");
		public static string checkconnection => Get("checkconnection");
		public static string connectionlost => Get("connectionlost");
		public static string day => Get("day");
		public static string earncoins => Get("earncoins");
		public static string earncoinswithinvite => Get("earncoinswithinvite");
		public static string error => Get("error");
		public static string featureCarShareDescription => Get("featureCarShareDescription");
		public static string featureCarShareTitle => Get("featureCarShareTitle");
		public static string featureDailyBonusDescription => Get("featureDailyBonusDescription");
		public static string featurePassCodeDescription => Get("featurePassCodeDescription");
		public static string featureQuestsDescription => Get("featureQuestsDescription");
		public static string featureQuestsTitle => Get("featureQuestsTitle");
		public static string freecar => Get("freecar");
		public static string freecardescription => Get("freecardescription");
		public static string highspeed => Get("highspeed");
		public static string levelunlock => Get("levelunlock");
		public static string maxreached => Get("maxreached");
		public static string mission => Get("mission");
		public static string missioncompleted => Get("missioncompleted");
		public static string missionfailed => Get("missionfailed");
		public static string multiplayercarlimit => Get("multiplayercarlimit");
		public static string multiplayermaintenance => Get("multiplayermaintenance");
		public static string newversiondescription => Get("newversiondescription");
		public static string newversiontitle => Get("newversiontitle");
		public static string no => Get("no");
		public static string notenoughcoinsforitem => Get("notenoughcoinsforitem");
		public static string notenoughcoinsforroom => Get("notenoughcoinsforroom");
		public static string notenoughcoinsforupgrade => Get("notenoughcoinsforupgrade");
		public static string ok => Get("ok");
		public static string purchasesunavailable => Get("purchasesunavailable");
		public static string opponentrejected => Get("opponentrejected");
		public static string pleaseconfirm => Get("pleaseconfirm");
		public static string pleasewaitopponent => Get("pleasewaitopponent");
		public static string rematch => Get("rematch");
		public static string rematchoffer => Get("rematchoffer");
		public static string seconds => Get("seconds");
		public static string unknownerror => Get("unknownerror");
		public static string unlocked => Get("unlocked");
		public static string warning => Get("warning");
		public static string wronglane => Get("wronglane");
		public static string yes => Get("yes");
		public static string youaredisconnected => Get("youaredisconnected");
	}
}
