/*
 * Attaches to an InputField to filter typed characters and to report whether the text matches a
 * chosen format. OnValidateInput runs for each typed character and rejects it once the weighted
 * length reaches the limit, or, for Account, when AccountUtil forbids it. OnTextChanged then
 * reports the regex result through OnValidated. IsMatch offers the same checks statically, and
 * Normal and Url have no pattern and always pass.
 */
using System.Text.RegularExpressions;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Account {
    [RequireComponent(typeof(InputField))]
    public class ValidateInput : MonoBehaviour {
        public enum Type {
            Normal,
            PhoneNumber,
            Account,
            Url,
            Email,
        };

        public Type validateType;
        public int limit = 16;

        private InputField input;

        /// <summary>
        /// Eleven digits: a 1, then a second digit from 3 to 9, then eight more digits.
        /// </summary>
        private const string phonePattern = "^((13[0-9])|(14[0-9])|(15[0-9])|(16[0-9])|(17[0-9])|(19[0-9])|(18[0-9]))\\d{8}$";
        /// <summary>
        /// Letters, digits, underscore and CJK ideographs from 一 to 龥. An empty string fails
        /// because of the +.
        /// </summary>
        private const string accountPattern = "^[a-zA-Z0-9_一-龥]+$";
        private const string emailPattern = @"^[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";

        public System.Action<string> OnConfirm;
        public System.Action<bool> OnValidated;

        private void Awake() {
            input = GetComponent<InputField>();
            input.onValidateInput += OnValidateInput;
            input.onValueChanged.AddListener(OnTextChanged);
        }

        public static bool IsMatch(string text, Type validateType) {
            switch (validateType) {
                case Type.PhoneNumber:
                return Regex.IsMatch(text, phonePattern);
                case Type.Account:
                return Regex.IsMatch(text, accountPattern);
                case Type.Email:
                return Regex.IsMatch(text, emailPattern);
            }

            return true;
        }

        protected virtual void OnTextChanged(string text) {
            // Normal and Url raise no OnValidated call at all.
            switch (validateType) {
                case Type.PhoneNumber:
                OnValidated?.Invoke(Regex.IsMatch(text, phonePattern));
                break;

                case Type.Account:
                OnValidated?.Invoke(Regex.IsMatch(text, accountPattern));
                break;

                case Type.Email:
                OnValidated?.Invoke(Regex.IsMatch(text, emailPattern));
                break;
            }
        }

        protected virtual char OnValidateInput(string text, int charIndex, char addedChar) {
            int length = GetLength(text);
            // The weight is measured before the new character is added, so with limit 16 a text of
            // weight 15 still accepts a two-weight character and reaches 17. A limit of 0 or less
            // removes the cap. Returning '\0' makes the InputField drop the character.
            if ((limit > 0) && (length >= limit)) {
                return '\0';
            }

            if (validateType == Type.Account) {
                if (!AccountUtil.IsForbiddenChar(addedChar)) {
                    return addedChar;
                }

                return '\0';
            }
            
            return addedChar;
        }

        /// <summary>
        /// ASCIIEncoding replaces every non-ASCII character with '?' (63), so those count as two
        /// and ASCII characters as one: ab中 gives 4. A literal question mark also counts as two.
        /// </summary>
        public static int GetLength(string str) {
            if (str.Length == 0) {
                return 0;
            }

            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            int tempLen = 0;
            byte[] s = ascii.GetBytes(str);
            foreach (byte b in s)
            {
                if (b == 63) {
                    tempLen += 2;
                }
                else {
                    tempLen += 1;
                }
            }
            return tempLen;
        }
    }
}
