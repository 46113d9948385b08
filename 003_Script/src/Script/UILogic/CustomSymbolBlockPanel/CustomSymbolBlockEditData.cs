/*
 * Carries the state the custom symbol block panel edits: the target GameObject, its block data and
 * a preview center.
 */
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.UILogic.CustomSymbolBlockPanel
{
    public class CustomSymbolBlockEditData : IPanelEditableData
    {
        public GameObject Target;
        public CustomSymbolBlockData CustomSymbolBlockData;
        public Vector3 PreviewCenter;
    }
}
