/*
 * Contact panel with two ways to close it: one plays the close-window sound, the other closes
 * silently. A link button opens an external page through Application.OpenURL. A copy button puts a
 * fixed string on the clipboard and shows a short confirmation prompt.
 */
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class ContactPanel : CommonPanel
    {
        public Button  closePanel;
        public Button close;
        public Button link;
        public Button copyBtn;

        protected override void OnInited()
        {
            base.OnInited();
            close.onClick.AddListener(OnClose);
            closePanel.onClick.AddListener(Hide);
            link.onClick.AddListener(OnLink);
            copyBtn.onClick.AddListener(OnCopy);
        }
        
        void OnCopy()
        {
            CopyTextToClipboard.Copy("100000000");
            // The prompt text is a literal string, not a localization key.
            PromptText.Show("已成功复制到剪贴板", 0.8f,1.5f); 
        }
        
        void OnLink()
        {
            Application.OpenURL("https://community.example/join");
        }

        void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }
    }
}
