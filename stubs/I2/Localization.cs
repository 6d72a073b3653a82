// Stand-in for I2 Localization (I2.Loc): the current language, term lookup (no language table ships, so a term reads back as itself) and the Localize component.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static string language, languageCode;

		static LocalizationManager() { EngineLoop.ResetHooks += () => language = languageCode = null; }

		static void Load()
		{
			if (languageCode != null) return;
			// The language last set with RememberLanguage, else English.
			languageCode = language = PlayerPrefs.GetString("I2 Language", "en");
		}

		public static string CurrentLanguage
		{
			get { Load(); return language; }
			set { SetLanguageAndCode(value, GetLanguageCode(value)); }
		}

		public static string CurrentLanguageCode
		{
			get { Load(); return languageCode; }
			set { SetLanguageAndCode(GetLanguageFromCode(value), value); }
		}

		// Without a language table a language is named by its code.
		public static string GetLanguageFromCode(string Code) { return Code; }
		public static string GetLanguageCode(string Language) { return Language; }

		public static void SetLanguageAndCode(string LanguageName, string LanguageCode, bool RememberLanguage = true, bool Force = false)
		{
			Load();
			if (!Force && language == LanguageName && languageCode == LanguageCode) return;
			language = LanguageName;
			languageCode = LanguageCode;
			if (RememberLanguage) PlayerPrefs.SetString("I2 Language", LanguageName);
			LocalizeAll();
		}

		public static void LocalizeAll(bool Force = false)
		{
			foreach (Localize l in new List<Localize>(Localize.active))
				if (l != null) l.OnLocalize(Force);
		}

		public static string GetTermTranslation(string Term) { return Term; }
	}

	public static class ScriptLocalization
	{
		public static string Get(string Term) { return LocalizationManager.GetTermTranslation(Term); }
	}

	// Shows the translation of its term on the Text of its object.
	public class Localize : MonoBehaviour
	{
		internal static readonly List<Localize> active = new List<Localize>();

		static Localize() { EngineLoop.ResetHooks += active.Clear; }

		public string mTerm = string.Empty;
		public string mTermSecondary = string.Empty;

		public string Term { get { return mTerm; } set { SetTerm(value); } }
		public string SecondaryTerm { get { return mTermSecondary; } set { mTermSecondary = value; } }

		void OnEnable() { active.Add(this); OnLocalize(); }
		void OnDisable() { active.Remove(this); }

		public void SetTerm(string primary) { SetTerm(primary, null); }

		public void SetTerm(string primary, string secondary)
		{
			if (!string.IsNullOrEmpty(primary)) mTerm = primary;
			if (!string.IsNullOrEmpty(secondary)) mTermSecondary = secondary;
			OnLocalize(true);
		}

		public void OnLocalize(bool Force = false)
		{
			Text text = GetComponent<Text>();
			if (text == null) return;
			// With no term set, the label's own text is the term.
			if (string.IsNullOrEmpty(mTerm)) mTerm = text.text;
			if (!string.IsNullOrEmpty(mTerm)) text.text = LocalizationManager.GetTermTranslation(mTerm);
		}
	}
}
