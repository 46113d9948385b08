/*
 * Serializable holder that lets a List sit in Unity-serialized fields; ToList returns the same
 * wrapped instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UgcCore.CollectionCore
{
    [Serializable]
    public class UList<T>
    {
        [SerializeField] List<T> target;

        public List<T> ToList()
        {
            return target;
        }

        public UList(List<T> target)
        {
            this.target = target;
        }
    }
}
