/*
 * Checks text for restricted words and masks them, using a keyword table that OnInited loads once
 * into a static field; both static methods read that field, so they work only after OnInited has
 * run. The table is looked up by a single character and returns the rest of each banned word that
 * starts with it. A null list means no banned word starts with that character, while an empty list
 * means that single character is banned by itself.
 */
using System.Collections.Generic;
using System.Text;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Module.KeywordFilter
{
    public class RestrictWordFilterModule : GameModuleBase
    {
        static RestrictWordFilterData _keywordData;
        protected override void OnInited()
        {
            base.OnInited();
            _keywordData = GetManager<DataConfigManager>().GetConfigData<RestrictWordFilterData>("keyword_filter_data");
        }

        public static bool ContainsRestrictedWord(string word)
        {
            string subStr = "";
            for (int i = 0; i < word.Length; i++)
            {
                subStr = word[i].ToString();
                List<string> list = _keywordData.GetListByHead(subStr);
                if (list == null)
                {
                    continue;
                }

                if (list.Count == 0)
                {
                    return true;
                }

                foreach (var s in list)
                {
                    // Skips any tail longer than the characters left after position i, so
                    // Substring stays in range. In "xab" at i=1 only one character follows, so a
                    // tail "bc" is skipped.
                    if (s.Length > word.Length - i - 1)
                    {
                        continue;
                    }
                    if (word.Substring (i+1,s.Length).Equals(s))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static string Filter(string keyword, string replacer = "*")
        {
            // Each character of a banned word is replaced, so "a shit" becomes "a ****".
            bool[] banned = new bool[keyword.Length];
            for (int i = 0; i < keyword.Length; i++)
            {
                List<string> list = _keywordData.GetListByHead(keyword[i].ToString());
                if (list == null)
                {
                    continue;
                }

                foreach (var s in list)
                {
                    // Uses the same bounds check as ContainsRestrictedWord. A match flags the head
                    // at i and all s.Length tail characters; for example, "bad!" with head b and
                    // tail "ad" flags indexes 0 through 2.
                    if (s.Length <= keyword.Length - i - 1 && keyword.Substring(i + 1, s.Length).Equals(s))
                    {
                        for (int j = i; j <= i + s.Length; j++)
                        {
                            banned[j] = true;
                        }
                    }
                }
            }

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < keyword.Length; i++)
            {
                // Overlapping matches only set the same flags again. Each flagged character
                // becomes one copy of replacer, which may be longer than one character.
                result.Append(banned[i] ? replacer : keyword[i].ToString());
            }
            return result.ToString();
        }
        
        
    }
}
