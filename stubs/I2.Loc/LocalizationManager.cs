// Stand-in for the I2 Localization library: English terms read from the plain terms file Resources/Localization/terms.txt.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, string> terms;

		// Lines are "term=text"; a term missing from the file comes back as the term itself.
		public static string GetTermTranslation(string term, bool fixForRTL)
		{
			if (terms == null) {
				terms = new Dictionary<string, string>();
				foreach (string line in Resources.Load<TextAsset>("Localization/terms").text.Split('\n')) {
					int i = line.IndexOf('=');
					if (i > 0)
						terms[line.Substring(0, i)] = line.Substring(i + 1).TrimEnd('\r');
				}
			}
			string text;
			return terms.TryGetValue(term, out text) ? text : term;
		}
	}
}
