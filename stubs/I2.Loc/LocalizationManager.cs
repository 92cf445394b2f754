// Stand-in for the I2 Localization library: English terms read from the plain terms file Resources/Localization/terms.txt.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, string> terms;

		// A term missing from the file comes back as the term itself.
		public static string GetTermTranslation(string term, bool fixForRTL = false)
		{
			if (terms == null)
				Load();
			string text;
			return term != null && terms.TryGetValue(term, out text) ? text : term;
		}

		// Lines are "term=text"; lines without '=' (blank, comments) are skipped.
		static void Load()
		{
			terms = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Localization/terms");
			if (asset == null) {
				Debug.Log("Localization/terms not found");
				return;
			}
			foreach (string raw in asset.text.Split('\n')) {
				string line = raw.TrimEnd('\r');
				int i = line.IndexOf('=');
				if (i > 0 && !line.StartsWith("#"))
					terms[line.Substring(0, i).Trim()] = line.Substring(i + 1);
			}
		}
	}
}
