/*
 * Serializable pair with two public fields, so Unity can store and edit both values.
 */
using System;
using UnityEngine;

namespace UgcCore.DataCore
{
    [Serializable]
    public class UTuple<U,T>
    {
        public U Item1;

        public T Item2;

        public UTuple(U item1, T item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }
}
