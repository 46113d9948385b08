/*
 * Wraps a Dictionary so Unity can serialize it. Before serialization the keys and values are
 * copied into two parallel lists, and after deserialization a new dictionary is rebuilt from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UgcCore.CollectionCore
{
    [Serializable]
    public class UDictionary<TKey, TValue> : ISerializationCallbackReceiver
    {
        [SerializeField] List<TKey> keys;
        [SerializeField] List<TValue> values;
        Dictionary<TKey,TValue> target;
        
        public Dictionary<TKey,TValue> ToDictionary() { return target; }
        
        public UDictionary(Dictionary<TKey, TValue> target) 
        {
            this.target=target;
        }
        
        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(target.Keys);
            values = new List<TValue>(target.Values);
        }
        
        public void OnAfterDeserialize()
        {
            var count = Math.Min(keys.Count, values.Count);
            target = new Dictionary<TKey, TValue>(count);
            for (var i = 0; i < count; ++i)
            {
                // Pairs entries up to the shorter list's length; a repeated key makes Add throw.
                target.Add(keys[i], values[i]);
            }
        }
    }
}
