/*
 * Checks that UList and UDictionary survive a round trip through Unity's JsonUtility. It also
 * checks how UDictionary rebuilds itself from parallel "keys" and "values" arrays that do not
 * match in length or hold a repeated key.
 */
using System;
using System.Collections.Generic;
using UgcCore.CollectionCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void ListAndDictionaryKeepTheirContentThroughJsonUtility()
        {
            var dictionary = new Dictionary<int, string> { { 3, "c" }, { 1, "a" } };
            // Both targets start empty from null and are then filled in place with
            // FromJsonOverwrite, so the serialized form alone must rebuild them.
            var list = new UList<string>(null);
            var back = new UDictionary<int, string>(null);

            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(new UList<string>(new List<string> { "a", "b" })), list);
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(new UDictionary<int, string>(dictionary)), back);
            Assert.Equal(new[] { "a", "b" }, list.ToList());
            // Key order does not matter here: the dictionary was built in the order 3, 1.
            Assert.Equal(dictionary, back.ToDictionary());

            // Unpaired entries are dropped; a duplicate key is refused.
            JsonUtility.FromJsonOverwrite("{\"keys\": [1, 2, 3], \"values\": [\"a\", \"b\"]}", back);
            Assert.Equal(new Dictionary<int, string> { { 1, "a" }, { 2, "b" } }, back.ToDictionary());
            // The same back instance is reused, so the refused input has to throw rather than
            // quietly dropping the repeated key.
            Assert.Throws<ArgumentException>(() => JsonUtility.FromJsonOverwrite("{\"keys\": [1, 1], \"values\": [\"a\", \"b\"]}", back));
        }
    }
}
