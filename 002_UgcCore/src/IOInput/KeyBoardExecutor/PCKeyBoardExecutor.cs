/*
 * Connects a KeyboardRecognizer added to the IO object to the keyboard handler interface. Start
 * subscribes to the recognizer's three events and Stop unsubscribes. Each event is passed to the
 * current handler, or dropped while no handler is set. BindTo must run before Start or Stop, since
 * both use the recognizer it creates.
 */
using UgcCore.Interfaces;
using UnityEngine;

namespace UgcCore.IOInput.KeyBoardExecutor
{
    internal class PCKeyBoardExecutor:IKeyboardExecutor
    {
        private KeyboardRecognizer _keyboardRecognizer;
        private IkeyboardHandler _keyboardHandler;
        /// <summary>
        /// Each call adds another subscription, so calling Start twice without a Stop delivers each
        /// key event to the handler twice.
        /// </summary>
        public void Start()
        {
            _keyboardRecognizer.KeyDownEvent += OnKeyDown;
            _keyboardRecognizer.KeyUpEvent += OnKeyUp;
            _keyboardRecognizer.KeyHeldEvent += OnKeyHeld;
        }

        private void OnKeyHeld(KeyboardInfo keyInfo)
        {
            _keyboardHandler?.OnKeyHeld(keyInfo);
        }

        public void Stop()
        {
            _keyboardRecognizer.KeyDownEvent -= OnKeyDown;
            _keyboardRecognizer.KeyUpEvent -= OnKeyUp;
            _keyboardRecognizer.KeyHeldEvent -= OnKeyHeld;
        }

        public void BindTo(GameObject ioGameObject)
        {
            _keyboardRecognizer = ioGameObject.AddComponent<KeyboardRecognizer>();
        }

        public void UpdateKeyboardHandler(IkeyboardHandler keyboardHandler)
        {
            _keyboardHandler = keyboardHandler;
        }

        private void OnKeyUp(KeyboardInfo keyInfo)
        {
            _keyboardHandler?.OnKeyUp(keyInfo);
        }

        private void OnKeyDown(KeyboardInfo keyInfo)
        {
            _keyboardHandler?.OnKeyDown(keyInfo);
        }
    }
}
