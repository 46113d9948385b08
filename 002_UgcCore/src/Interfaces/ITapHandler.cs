/*
 * Single callback for a tap at a 2D point.
 */
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.Interfaces
{
    public interface ITapHandler
    {
        void OnTap(Vector2 point);
    }
}
