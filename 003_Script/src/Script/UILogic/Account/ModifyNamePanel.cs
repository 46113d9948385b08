/*
 * Edits a name in a dialog on the top UI layer. Show stores the callback and the starting text.
 * Confirming trims the input and rejects empty or restricted text with an alert; otherwise it
 * passes the trimmed name to OnConfirm and hides. The close button hides without calling back.
 */
using System;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using Util.UI;
using Script.Manager.GameAudio;
using Script.Config.ConfigData;
using Script.Module.KeywordFilter;
using Script.UILogic.Component;

namespace Script.UILogic.Account {
    public class ModifyNamePanel : CommonPanel
    {
      public Text title;
      public Button closeButton;
      public Button confirmButton;
      public Text tips;
      public InputField input;
      protected string start;
      public Action<string> OnConfirm;
      
	  public override int GetLayerIndex() {
			return (int)UILayerIndex.Max;
	  }

      protected virtual void Awake() {
      		confirmButton.onClick.AddListener(OnConfirmBtn);
      		closeButton.onClick.AddListener(OnCloseBtn);

      }

        public virtual void Show(string name,Action<string> confirmCallback) {
            OnConfirm = confirmCallback;
          	// start is kept so that a rejected entry can be reset to the name passed in.
          	start = name;
            input.text = name;
            Show();
        }

        protected override void OnShow() {
            base.OnShow();
        }

        protected virtual void OnConfirmBtn()
        {
          AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
	        // Whitespace-only input is cleared before the alert is shown.
	        if ( string.IsNullOrEmpty(input.text.Trim())) {
	            input.text = input.text.Trim();
	            Alert.Show("昵称不能为空");
	            return;
	        }
	        
	        //敏感词
	        if (RestrictWordFilterModule.ContainsRestrictedWord(input.text.Trim())){
		        input.text = start;
		        Alert.Show("昵称中包含非法字符");
              return;
            }
          OnConfirm?.Invoke(input.text.Trim());
          Hide();
        }

      protected void OnCloseBtn() {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
      }
   }
}
