/*
 * Runs a plain username-and-password registration panel that opens when the UI event center raises
 * account_register_event. OnConfirm checks the name length, the password length and that both
 * passwords match, then calls AccountModule.Register and waits. The module's success and failure
 * events either swap in the success view or show the error for two seconds beside the name field.
 */
using System.Collections;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager;
using Script.Manager.GameAudio;
using Script.Module.Account;
using Script.UILogic.Account;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Login
{
    public class RegisterPanel : CommonPanel
    {
        public InputField UserText;
        public InputField PasswordText;
        public InputField ConfirmText;
        public Button ConfirmBtn;
        public Button CloseBtn;
        public Text InfoText;
        public Button ContinueBtn;
        public GameObject registerObj;
        public GameObject successObj;
        public GameObject infoOject;
        protected override void OnInited()
        {
            base.OnInited();
            // Opening is event-driven: any account_register_event dispatch calls Show through
            // OnRequestRegister.
            _uiEventCenter.AddEventListener("account_register_event", OnRequestRegister);
            ConfirmBtn.onClick.AddListener(OnConfirm);    
            CloseBtn.onClick.AddListener(OnClose);    
            // Each field keeps only characters for which the resulting text still passes
            // AccountUtil.IsUserNameMatch.
            UserText.onValidateInput = OnValidateInput;
            PasswordText.onValidateInput = OnValidateInput;
            ConfirmText.onValidateInput = OnValidateInput;
            _gameManager.GetModule<AccountModule>().RegisterSuccessEvent += OnRegisterSuccess;
            _gameManager.GetModule<AccountModule>().RegisterFailedEvent += OnRegisterFailed;

            InfoText.gameObject.SetActive(false);
            ContinueBtn.onClick.AddListener(ContinueClick);
        }
        
        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Hide();
        }
        /// <summary>
        /// The error is shown only while this object is active, since a coroutine cannot start on
        /// an inactive GameObject. The spinner is hidden either way.
        /// </summary>
        private void OnRegisterFailed(string errorMessage)
        {
            PromptRotation.Hide();
            if (gameObject.activeSelf)
            {
                StartCoroutine(ShowError(UserText.transform, errorMessage));
            }
        }

        private void OnRegisterSuccess()
        {
            PromptRotation.Hide();
            registerObj.SetActive(false);
            successObj.SetActive(true);
        }

        public void ContinueClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Hide();
        }

        /// <summary>
        /// Returning '\0' tells InputField to reject the typed character.
        /// </summary>
        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (AccountUtil.IsUserNameMatch(text + addedChar.ToString()))
            {
                return addedChar;
            }
            return '\0';
        }

        /// <summary>
        /// A short password is reported before a mismatch, the opposite order to the e-mail panel.
        /// Lengths are measured on untrimmed text, while Register receives trimmed values.
        /// </summary>
        private void OnConfirm()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if (AccountUtil.GetStringLength(UserText.text) < 6)
            {
                StartCoroutine(ShowError(UserText.transform, I2.Loc.LocalizationManager.GetTranslation("register_info_name_short")));
                return;
            }

            if (AccountUtil.GetStringLength(PasswordText.text) < 6)
            {
                StartCoroutine(ShowError(PasswordText.transform, I2.Loc.LocalizationManager.GetTranslation("register_info_password_short")));
                return;
            }

            if (!PasswordText.text.Trim().Equals(ConfirmText.text.Trim()))
            {
                StartCoroutine(ShowError(PasswordText.transform, I2.Loc.LocalizationManager.GetTranslation("register_info_different_password")));
                return;
            }

            PromptRotation.Show();
            // No code or register type is passed here, unlike the e-mail panel's call.
            _gameManager.GetModule<AccountModule>().Register(UserText.text.Trim(), PasswordText.text.Trim());
        }

        private void OnRequestRegister(CoreEvent obj)
        {
            Show();
        }

        /// <summary>
        /// Clears the fields and restores the form view every time the panel opens.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            UserText.text = "";
            PasswordText.text = "";
            ConfirmText.text = "";
            InfoText.gameObject.SetActive(false);
            registerObj.SetActive(true);
            successObj.SetActive(false);
            ConfirmBtn.interactable = true;
        }

        /// <summary>
        /// Aligns InfoText's world y with the target field and locks ConfirmBtn for two seconds. It
        /// then clears both passwords so they must be typed again.
        /// </summary>
        private IEnumerator ShowError(Transform obj, string info)
        {
            InfoText.gameObject.transform.position = new Vector3(InfoText.transform.position.x, obj.position.y, InfoText.transform.position.z);

            InfoText.gameObject.SetActive(true);
            InfoText.text = info;
            ConfirmBtn.interactable = false;
            yield return new WaitForSeconds(2);
            ConfirmBtn.interactable = true;
            PasswordText.text = "";
            ConfirmText.text = "";
            InfoText.gameObject.SetActive(false);
        }
        
    }
}
