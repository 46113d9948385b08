/*
 * Turns Unity IMGUI key events into KeyDown, KeyUp and KeyHeld events that all carry one shared
 * KeyboardInfo. That object keeps a list of held key names, so a key raises KeyDown only once
 * until it is released.
 */
using System;
using UnityEngine;

namespace UgcCore.IOInput.KeyBoardExecutor
{
    internal class KeyboardRecognizer:MonoBehaviour
    {
        private void Start()
        {
            useGUILayout = false;
        }

        private void OnGUI()
        {
            var e = Event.current;
            if (e == null)
                return;
            if(!e.isKey)
                return;
            if(e.keyCode == KeyCode.None)
                return;
            var key = e.keyCode.ToString();
            _keyboardInfo.IsShiftDown = e.shift;
            _keyboardInfo.IsCtrlDown = e.control;
            _keyboardInfo.IsAltDown = e.alt;
            _keyboardInfo.IsCommand = e.command;
            if (e.type == EventType.KeyDown)
            {
                // Raised on every KeyDown event before the duplicate check, so it also fires for
                // repeats of a key already held; KeyDownEvent below fires only for the first
                // press.
                KeyHeldEvent?.Invoke(_keyboardInfo);
                if(_keyboardInfo.DownList.Contains(key))
                    return;
                _keyboardInfo.DownKey = key;
                _keyboardInfo.DownList.Add(key);
                KeyDownEvent?.Invoke(_keyboardInfo);
            }
            else if (e.type == EventType.KeyUp)
            {
                _keyboardInfo.DownList.Remove(key);
                _keyboardInfo.UpKey = key;
                KeyUpEvent?.Invoke(_keyboardInfo);
            }
        }

        public event Action<KeyboardInfo> KeyDownEvent;
        public event Action<KeyboardInfo> KeyUpEvent;
        public event Action<KeyboardInfo> KeyHeldEvent;
        /// <summary>
        /// One instance is reused for every event, so a subscriber that keeps a reference to it
        /// sees the changes made by later events.
        /// </summary>
        private readonly KeyboardInfo _keyboardInfo = new KeyboardInfo();
    }
}
