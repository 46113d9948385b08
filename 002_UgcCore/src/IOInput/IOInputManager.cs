/*
 * Creates one GameObject named IOObject to host the input components. It lets a gesture executor
 * and an optional keyboard executor attach to that object, then forwards handler changes and
 * enable toggles to them. The gesture executor is required, since none of its calls are
 * null-checked. The keyboard executor may be null, and then every keyboard call does nothing.
 */
using UgcCore.Interfaces;
using UgcCore.IOInput.GestureExecutor;
using UnityEngine;

namespace UgcCore.IOInput
{
    internal class IOInputManager
    {
        
        private IGestureExecutor _gestureExecutor;
        private IKeyboardExecutor _keyboardExecutor;
        private GameObject _ioGameObject;

        public IOInputManager(IGestureExecutor gestureExecutor, IKeyboardExecutor keyboardExecutor)
        {
            _ioGameObject = new GameObject("IOObject");
            _gestureExecutor = gestureExecutor;
            _keyboardExecutor = keyboardExecutor;
            _gestureExecutor.BindTo(_ioGameObject);
            _keyboardExecutor?.BindTo(_ioGameObject);
        }

        /// <summary>
        /// This is a get-or-add: it returns the T already on the IO object if there is one, so
        /// repeated calls for the same type share one component instead of stacking duplicates.
        /// </summary>
        public T BindToIO<T>() where T : MonoBehaviour
        {
            var component = _ioGameObject.GetComponent<T>();
            return !component ? _ioGameObject.AddComponent<T>() : component;
        }

        public void UpdateGestureHandler(IGestureHandler gestureHandler)
        {
            _gestureExecutor.UpdateGestureHandler(gestureHandler);
        }

        public void UpdateKeyboardHandler(IkeyboardHandler keyboardHandler)
        {
            _keyboardExecutor?.UpdateKeyboardHandler(keyboardHandler);
        }

        public void GestureEnabled(bool enabled)
        {
            if (enabled)
                _gestureExecutor.Start();
            else
                _gestureExecutor.Stop();
        }

        public void KeyboardEnabled(bool enabled)
        {
            if (_keyboardExecutor == null)
                return;
            if(enabled)
                _keyboardExecutor.Start();
            else
                _keyboardExecutor.Stop();
        }
    }
}
