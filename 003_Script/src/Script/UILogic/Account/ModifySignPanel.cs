/*
 * Reuses the name dialog for a signature. Restricted words are masked with asterisks as the player
 * types, instead of being rejected on confirm.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module.Account;
using Script.Module.KeywordFilter;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Account {
    public class ModifySignPanel : ModifyNamePanel
    {
      protected override void Awake() {
      		base.Awake();
          input.onValueChanged.AddListener(OnInputChanged);
      }

      void OnInputChanged(string text)
      {
        input.text = RestrictWordFilterModule.Filter(text, "*");
      }
        protected override void OnConfirmBtn() {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        // The base checks are skipped, so empty text and surrounding whitespace are passed on
        // exactly as typed.
        OnConfirm?.Invoke(input.text);
          Hide();
        }
   }
}
