/*
 * Lets the player send feedback with a reply email address, at most once per 300 seconds of game
 * time. OnSubmit checks the cooldown, validates the address with Email.IsEmail, builds an Email
 * from the address, the current local time and the text, clears the text and restarts the
 * cooldown. Every outcome shows a localized alert.
 */
using System;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI
{
    //玩家反馈
    public class FeedbackPanel : CommonPanel
    {
        public InputField respondentInputField;
        public InputField contextInputField;
        public Button submitBtn;
        public Button closeBtn;
        private bool isFreeze;
        private float lastTime;
        protected override void OnInited()
        {
            base.OnInited();
            submitBtn.onClick.AddListener(OnSubmit);
            closeBtn.onClick.AddListener(OnClose);

            // Starting at -300 lets the first submit pass: at Time.time 0 the gap is exactly 300,
            // which is not under the limit.
            lastTime = -300.0f;
        }
        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        private void OnSubmit()
        {
            //时间差大于300s才能再次提交
            if(Time.time - lastTime < 300.0f)
            {
                Alert.ShowWithKey("feedback_send_limit_info");
                return;
            }
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // Only a valid address starts the cooldown; a rejected one leaves lastTime as it was,
            // so the player can retry at once.
            if (Email.IsEmail(respondentInputField.text))
            {
                //发送反馈
                var email = new Email(respondentInputField.text + " " + DateTime.Now.ToString(), contextInputField.text, respondentInputField.text, "");
                // Only the content is cleared; the address stays filled for the next submit.
                contextInputField.text = "";
                lastTime = Time.time;
                Alert.ShowWithKey("feedback_send_success_info");
            }
            else
            {
                Alert.ShowWithKey("feedback_email_format_error");
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Each show starts with empty content while keeping the address.
            contextInputField.text = "";
        }
    }
}
