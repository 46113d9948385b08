/*
 * Keeps an ordered list of strings that callers append to and read back by position; GetWord
 * throws when the index is outside 0 to Count()-1.
 */
using System.Collections.Generic;

namespace FoundationHelper
{
    internal class WordGroup
    {
        private List<string> groupList;

        public WordGroup()
        {
            groupList = new List<string>();
        }

        public void Add(string word)
        {
            groupList.Add(word);
        }

        public int Count()
        {
            return groupList.Count;
        }

        public string GetWord(int index)
        {
            return groupList[index];
        }
    }
}
