/*
 * Runs a naming dialog. Show fills the input with a starting name and stores the callback. The OK
 * button passes the text to that callback only if it has no restricted words and the agreement
 * toggle is on; otherwise the dialog stays open with an alert or the tips object shown. Cancel and
 * close just hide it, and the link button opens the localized agreement address.
 */
using System;
using I2.Loc;
using Script.Module.KeywordFilter;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MusicSelect
{
    public class MusicNameView : MonoBehaviour
    {
        public GameObject tips;
        public Toggle toggle;
        public InputField input;
        public Button linkBtn;
        public Button okBtn;
        public Button cancelBtn;
        public Button closeBtn;

        public Action<string> OkEvent;

        private string Name;

        private void Awake()
        {
            linkBtn.onClick.AddListener(OnLinkBtn);
            okBtn.onClick.AddListener(OnOkBtn);
            cancelBtn.onClick.AddListener(Hide);
            closeBtn.onClick.AddListener(Hide);
            toggle.onValueChanged.AddListener(OnAreeToggle);
        }

        private void OnEnable()
        {
            // The agreement toggle starts checked every time the dialog becomes active.
            toggle.isOn = true;
        }

        private void OnAreeToggle(bool arg0)
        {
            if (arg0)
            {
                // Ticking the agreement hides the reminder; unticking leaves it as it is.
                tips.SetActive(false);
            }
        }

        private void OnOkBtn()
        {
            // ContainsRestrictedWord returning true means a banned word was found; the dialog stays
            // open and the name is rejected.
            if (RestrictWordFilterModule.ContainsRestrictedWord(input.text.Trim()))
            {
                Alert.ShowWithKey("sensitive_word", AlertShowType.Return, null, null, AlertStyle.Default);
                return;
            }
            
            if (toggle.isOn)
            {
                // The callback receives the untrimmed text, although the filter checked the
                // trimmed one.
                OkEvent?.Invoke(input.text);
                gameObject.SetActive(false);
            }
            else
            {
                tips.SetActive(true);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnLinkBtn()
        {
            Application.OpenURL(LocalizationManager.GetTranslation("user_agreement_link"));
        }

        public void Show(string name, Action<string> callback)
        {
            Name = name;
            OkEvent = callback;
            tips.SetActive(false);
            gameObject.SetActive(true);
            toggle.isOn = true;
            input.text = Name;
        }
    }
}
