// Stand-in for Lean Localization (Lean.Localization): phrases read from the game's Phrases.tsv
// (key, English, Japanese), in the system language, English otherwise.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Lean.Localization
{
	public static class LeanLocalization
	{
		static string[][] sPhrases;

		public static string GetTranslationText(string name)
		{
			sPhrases = sPhrases ?? File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Phrases.tsv")).Select(l => l.Split('\t')).ToArray();
			var phrase = sPhrases.FirstOrDefault(p => p[0] == name);
			return phrase?[Application.systemLanguage == SystemLanguage.Japanese ? 2 : 1];
		}
	}
}
