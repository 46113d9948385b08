/*
 * Lets the player bind up to two keys for one action through two input fields that each capture a
 * single typed character. The character is turned into a key name and checked with CheckingFunc.
 * An accepted key is stored and shown, then reported through KeyModEvent and KeyConfirmEvent; a
 * rejected key shows a conflict prompt. SetKey loads existing bindings without raising either
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Script.UILogic.Setting
{
    public class HotKeySettingItem : MonoBehaviour
    {
        private InputField _target;

        [FormerlySerializedAs("ActualText")] public Text ActualText1;

        public Text ActualText2;
        public InputField Key1;
        public InputField Key2;
        private bool _isChecking;

        private string key1;
        private string key2;

        private void Awake()
        {
            // Routes every typed character through the AddNewKey methods instead of letting it
            // edit the field text.
            Key1.onValidateInput += OnValidateKey1;
            Key2.onValidateInput += OnValidateKey2;
        }

        private void OnEditKey2(string arg0)
        {
            // If the second label is empty, the first label is set to a dash and no confirmation
            // is sent. After SetKey2 with a key, the label holds that key, so the confirmation is
            // sent.
            if (string.IsNullOrEmpty(ActualText2.text))
            {
                ActualText1.text = "——";
                return;
            }

            DispatchConfirmEvent();
        }

        public event Action<string, string> KeyConfirmEvent;


        private void DispatchConfirmEvent()
        {
            // A confirmation is sent only after a SetKey call has set _isMod.
            if (!_isMod)
                return;
            KeyConfirmEvent?.Invoke(key1, key2);
        }


        private char OnValidateKey1(string text, int charindex, char addedchar)
        {
            AddNewKey1(addedchar);
            // Returning the zero character keeps the typed character out of the field; the key is
            // shown through ActualText1 instead.
            return (char) 0;
        }

        private void AddNewKey1(char addedChar)
        {
            Key1.DeactivateInputField();
            var str = GetStringFromChar(addedChar);
            // Typing the key that is already bound does nothing, so no event is raised.
            if (str == key1) return;

            // CheckingFunc must be assigned before any key is typed; it returns true when the key
            // may be bound.
            if (CheckingFunc.Invoke(str))
            {
                SetKey1(str);
                DispatchModEvent();
                DispatchConfirmEvent();
            }
            else
            {
                Common.PromptText.ShowWithKey("setting_key_conflict", 0.8f, 1.5f, null);
            }
        }

        private string GetStringFromChar(char addChar)
        {
            // Uppercase letters are kept as they are. Any other character is cast to KeyCode and
            // named, so 'a' (97) becomes "A", '1' becomes "Alpha1" and ' ' becomes "Space".
            if (addChar >= 'A' && addChar <= 'Z')
            {
                var toUpper = addChar.ToString().ToUpper();
                return toUpper;
            }

            return ((KeyCode) addChar).ToString();
        }

        private char OnValidateKey2(string text, int charindex, char addedchar)
        {
            AddNewKey2(addedchar);
            return (char) 0;
        }

        private void AddNewKey2(char addedChar)
        {
            Key2.DeactivateInputField();
            var str = GetStringFromChar(addedChar);
            if (str == key2) return;
            if (CheckingFunc.Invoke(str))
            {
                SetKey2(str);
                DispatchModEvent();
                // The second key is confirmed through OnEditKey2 rather than directly.
                OnEditKey2(str);
            }
            else
            {
                Common.PromptText.ShowWithKey("setting_key_conflict", 0.8f, 1.5f, null);
            }
        }

        /// <summary>
        /// Decides whether a key name may be bound; the owning panel sets it.
        /// </summary>
        public Func<string, bool> CheckingFunc;

        public event Action<string, string> KeyModEvent;

        private bool _isMod = false;

        private void DispatchModEvent()
        {
            KeyModEvent?.Invoke(key1, key2);
        }

        private void SetKey1(string keyString)
        {
            key1 = keyString;
            ActualText1.text = key1;
            _isMod = true;
        }

        private void SetKey2(string keyString = null)
        {
            // With no argument, the second key is cleared and shown as a dash.
            key2 = keyString;
            ActualText2.text = string.IsNullOrEmpty(keyString) ? "——" : keyString;
            _isMod = true;
        }

        /// <summary>
        /// Puts the first entry in key1 and the second, if there is one, in key2; otherwise key2 is
        /// cleared. The list must hold at least one entry.
        /// </summary>
        public void SetKey(List<string> keyList)
        {
            if (keyList.Count > 1)
            {
                SetKey1(keyList[0]);
                SetKey2(keyList[1]);
            }
            else
            {
                SetKey1(keyList[0]);
                SetKey2();
            }
        }
    }
}
