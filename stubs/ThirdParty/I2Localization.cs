// Stand-in for the I2 Localization library (third-party Unity plug-in, namespace I2.Loc), joined to the part the project
// keeps in 003_Script/src/I2/Loc (ILocalizationParamsManager, the enums, I2CustomPersistentStorage, ToggleLanguage).
// Called members only: LocalizationManager (GetTranslation, TryGetTranslation, GetAllLanguages, HasLanguage,
// CurrentLanguage, CurrentLanguageCode), the Localize component (SetTerm) and the I2BasePersistentStorage base class.
//
// The game's language data is one plain file, loaded with Resources.Load<TextAsset>("I2Languages")
// (so Assets/Resources/I2Languages.json):
//   { "languages": [ { "name": "Chinese", "code": "zh-CN" }, { "name": "English", "code": "en" } ],
//     "terms": { "common_confirm": [ "确定", "OK" ], "term_key": [ "text in language 0", "text in language 1" ] } }
// Each term holds one text per language, in the order of "languages". A term that is absent, or whose text for the
// current language is missing or empty, has no translation: GetTranslation returns null and TryGetTranslation false.
// Without the file there are no languages and no terms (it is looked for again on the next call until found).
//
// The current language is the one last set (kept through the persistent storage, PlayerPrefs key "I2 Language"), else
// the one matching Application.systemLanguage, else the first. Setting it re-localizes every active Localize. A
// Localize sets the Text of its object to its term's translation, with each "{[NAME]}" in it replaced by the value an
// ILocalizationParamsManager of the object gives for NAME; with no translation the text is left as it is. It does so
// when its term is set, and on enable only if the language changed since it last did.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        class Language { public string name, code; }

        static List<Language> s_Languages;
        static Dictionary<string, string[]> s_Terms;
        static string s_Current;
        static I2BasePersistentStorage s_Storage = new I2BasePersistentStorage();
        const string LanguageKey = "I2 Language";

        static bool Load()
        {
            if (s_Languages != null) return true;
            var asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null) return false;
            JObject root = JObject.Parse(asset.text);
            s_Languages = (root["languages"] as JArray ?? new JArray())
                .Select(l => new Language { name = (string)l["name"] ?? "", code = (string)l["code"] ?? "" }).ToList();
            s_Terms = new Dictionary<string, string[]>();
            if (root["terms"] is JObject terms)
                foreach (JProperty p in terms.Properties())
                    s_Terms[p.Name] = (p.Value as JArray ?? new JArray()).Select(v => v.Type == JTokenType.Null ? null : (string)v).ToArray();
            return true;
        }

        static List<Language> Languages { get { return Load() ? s_Languages : new List<Language>(); } }

        static Language Find(string name, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Language exact = Languages.FirstOrDefault(l => l.name == name);
            if (exact != null || !allowDiscardingRegion) return exact;
            string bare = WithoutRegion(name);
            return Languages.FirstOrDefault(l => WithoutRegion(l.name) == bare);
        }
        static string WithoutRegion(string name)
        {
            int i = name.IndexOf('(');
            return (i < 0 ? name : name.Substring(0, i)).Trim();
        }

        static Language Current
        {
            get
            {
                List<Language> all = Languages;
                if (all.Count == 0) return null;
                Language cur = Find(s_Current, false);
                if (cur != null) return cur;
                cur = Find(s_Storage.GetSetting_String(LanguageKey, ""), false);
                if (cur == null)
                {
                    string sys = Application.systemLanguage.ToString();
                    cur = all.FirstOrDefault(l => l.name.Replace(" ", "").Replace("(", "").Replace(")", "") == sys)
                        ?? all.FirstOrDefault(l => sys.StartsWith(WithoutRegion(l.name).Replace(" ", ""), StringComparison.Ordinal))
                        ?? all[0];
                }
                s_Current = cur.name;
                return cur;
            }
        }

        /// <summary>The current language's name, or "" when there are no languages. Setting an unknown name does nothing.</summary>
        public static string CurrentLanguage
        {
            get { Language cur = Current; return cur != null ? cur.name : ""; }
            set
            {
                Language l = Find(value, true);
                if (l == null) return;
                bool changed = s_Current != l.name;
                s_Current = l.name;
                s_Storage.SetSetting_String(LanguageKey, l.name);
                if (changed) LocalizeAll();
            }
        }

        public static string CurrentLanguageCode { get { Language cur = Current; return cur != null ? cur.code : ""; } }

        public static List<string> GetAllLanguages(bool SkipDisabled = true) { return Languages.Select(l => l.name).ToList(); }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            return Find(Language, AllowDiscartingRegion) != null;
        }

        public static string GetTranslation(string Term)
        {
            TryGetTranslation(Term, out string translation);
            return translation;
        }

        public static bool TryGetTranslation(string Term, out string Translation)
        {
            Translation = null;
            Language cur = Current;
            if (cur == null || string.IsNullOrEmpty(Term) || !s_Terms.TryGetValue(Term, out string[] texts)) return false;
            int i = s_Languages.IndexOf(cur);
            if (i >= texts.Length || string.IsNullOrEmpty(texts[i])) return false;
            Translation = texts[i];
            return true;
        }

        internal static void LocalizeAll()
        {
            foreach (Localize l in UnityEngine.Object.FindObjectsOfType<Localize>()) l.OnLocalize();
        }
    }

    /// <summary>Where the chosen language is kept: PlayerPrefs.</summary>
    public class I2BasePersistentStorage
    {
        public virtual string GetSetting_String(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public virtual void SetSetting_String(string key, string value) { PlayerPrefs.SetString(key, value); }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = "";
        public string mTermSecondary = "";
        string mLastLanguage;

        public string Term { get { return mTerm; } set { SetTerm(value); } }
        public string SecondaryTerm { get { return mTermSecondary; } set { mTermSecondary = value; } }

        void OnEnable() { if (mLastLanguage != LocalizationManager.CurrentLanguage) OnLocalize(); }

        public void SetTerm(string primary) { mTerm = primary ?? ""; OnLocalize(); }
        public void SetTerm(string primary, string secondary)
        {
            mTermSecondary = secondary ?? "";
            SetTerm(primary);
        }

        /// <summary>Puts the translation of the term, with its parameters filled in, into the object's Text.</summary>
        public void OnLocalize()
        {
            mLastLanguage = LocalizationManager.CurrentLanguage;
            if (string.IsNullOrEmpty(mTerm) || !LocalizationManager.TryGetTranslation(mTerm, out string text)) return;
            text = ApplyParameters(text);
            Text label = GetComponent<Text>();
            if (label != null) label.text = text;
        }

        string ApplyParameters(string text)
        {
            int start = 0;
            while ((start = text.IndexOf("{[", start, StringComparison.Ordinal)) >= 0)
            {
                int end = text.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0) break;
                string name = text.Substring(start + 2, end - start - 2), value = null;
                foreach (ILocalizationParamsManager m in GetComponents<ILocalizationParamsManager>())
                    if ((value = m.GetParameterValue(name)) != null) break;
                if (value == null) { start = end + 2; continue; }
                text = text.Substring(0, start) + value + text.Substring(end + 2);
                start += value.Length;
            }
            return text;
        }
    }
}
