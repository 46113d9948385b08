/*
 * Shows this object only while the InputField on it or an ancestor holds text, and empties that
 * field when the close button is clicked. Awake finds the field, sets the initial visibility, then
 * subscribes to text changes and button clicks.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Util.UI
{
    public class InputClear : MonoBehaviour
    {
        public Button close;

        private InputField inputField;

        void Awake()
        {
            if (inputField == null)
            {
                inputField = GetComponentInParent<InputField>();
            }
            if (inputField)
            {
                CheckShow(inputField.text);
            }

            inputField.onValueChanged.AddListener(OnValueChange);
            close.onClick.AddListener(OnClear);
        }

        void OnClear()
        {
            if (inputField)
            {
                // Setting the text to empty raises onValueChanged, which hides this object through
                // CheckShow.
                inputField.text = "";
            }
        }

        void OnValueChange(string arg0)
        {
            CheckShow(arg0);
        }

        void CheckShow(string arg0)
        {
            // Null and empty both count as no text, so the object is hidden.
            if (string.IsNullOrEmpty(arg0))
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
