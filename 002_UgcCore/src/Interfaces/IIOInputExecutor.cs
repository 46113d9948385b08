/*
 * Input source lifecycle: start, stop and bind to a GameObject.
 */
using UnityEngine;
#pragma warning disable CS1591

namespace UgcCore.Interfaces
{
    public interface IIOInputExecutor
    {
        void Start();
        void Stop();
        void BindTo(GameObject ioGameObject);
    }
}
