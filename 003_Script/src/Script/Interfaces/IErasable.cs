/*
 * Erase contract: a CanBeErased check and the Erase action itself.
 */
using UnityEngine;

namespace Script.Interfaces
{
    public interface IErasable
    {
        bool CanBeErased();
        void Erase();
    }
}
