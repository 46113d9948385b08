/*
 * Indexes restricted keywords by their first character so a caller can fetch only the keyword
 * tails that start with a given character.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class RestrictWordFilterData : ConfigObject
    {
        public List<string> KeywordList;
        private Dictionary<string,List<string>> _wordDictionary = new Dictionary<string, List<string>>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            _wordDictionary.Clear();
            foreach (var s in KeywordList)
            {
                // Each keyword splits into its first character and the rest: "abc" is stored as
                // the tail "bc" under "a", and a one-character "a" as an empty tail. An empty
                // keyword throws here.
                string headWord = s[0].ToString();
                string secondKey = "";
                if (s.Length > 1)
                {
                    secondKey = s.Substring(1, s.Length - 1);
                }
                if (_wordDictionary.ContainsKey(headWord))
                {
                    _wordDictionary[headWord].Add(secondKey);
                }
                else
                {
                    _wordDictionary.Add(headWord, new List<string>() {secondKey});
                }
            }
        }

        /// <summary>
        /// Returns null when no keyword starts with head.
        /// </summary>
        public List<string> GetListByHead(string head)
        {
            List<string> result;
            _wordDictionary.TryGetValue(head, out result);
            return result;
        }
    }
}
