/*
 * Panel-editable data holding a text string, its colour and its font size.
 */
namespace Script.Manager.Object.ObjectData
{
    using Script.Interfaces;
    using UnityEngine;

    public class TextBlockData : EditObjectData, IPanelEditableData
    {
        public string BlockText = "";
        public Color TextColor;
        public int FontSize;
    }
}
