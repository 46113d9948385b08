/*
 * Settings panel for choosing the player control mode with two toggles. On show it relabels the
 * toggles, reads the current mode from PlayerControlModule, and sets the toggles with their
 * listeners detached, so loading the state does not apply the mode again. When the user turns a
 * toggle on, the mode is sent to PlayerControlModule, the matching layout object is shown, and the
 * main UI ControllerBtn is refreshed. Turning a toggle off does nothing. The code works with modes
 * 1 and 2. IsCanShow keeps the success prompt from appearing while SetMode runs.
 */
using System.Collections.Generic;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Module.Control;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class AttackModePanelController : CommonPanel
    {
        public GameObject layout1;
        public GameObject layout2;
        public Button closeBtn;
        public Toggle model0;
        public Toggle model1;
        public Text model0Text;
        public Text model1Text;
        /// <summary>
        /// Last mode passed to SetLayout.
        /// </summary>
        int _mode;
        /// <summary>
        /// False until the first SetMode finishes and again during each SetMode, so programmatic
        /// toggle changes show no prompt.
        /// </summary>
        bool IsCanShow;
        List<int> _modeList = new List<int> {0, 1};

        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            AddEvent();
        }

        void AddEvent()
        {
            model0.onValueChanged.AddListener(OnModel0);
            model1.onValueChanged.AddListener(OnModel1);
        }

        void RemoveEvent()
        {
            model0.onValueChanged.RemoveListener(OnModel0);
            model1.onValueChanged.RemoveListener(OnModel1);
        }

        private void OnModel1(bool arg0)
        {
            // Only the change to on applies a mode; the matching change to off is ignored.
            if (!arg0)
            {
                return;
            }

            OnChangeMode(1);
        }

        private void OnModel0(bool arg0)
        {
            if (!arg0)
            {
                return;
            }

            // model0 selects mode 2 and model1 selects mode 1, the same pairing SetMode uses when
            // it sets the toggles.
            OnChangeMode(2);
        }

        void OnChangeMode(int index)
        {
            if (IsCanShow)
            {
                PromptText.ShowWithKey("setting_key_success",PromptTextPosition.Center,1.5f);    
            }
            _gameManager.GetModule<PlayerControlModule>().SetControlMode(index);
            SetLayout(index);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // model0 is labelled with option 01 and model1 with option 02.
            model0Text.text = GetOptionText(1);
            model1Text.text = GetOptionText(2);
            // Setting isOn raises onValueChanged. Without removing the listeners first, SetMode
            // would call SetControlMode and SetLayout a second time.
            RemoveEvent();
            SetMode();
            AddEvent();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding the panel also closes any prompt still on screen.
            PromptText.Close();
        }

        void SetMode()
        {
            IsCanShow = false;
            _mode = _gameManager.GetModule<PlayerControlModule>().GetCurrentMode();
            SetLayout(_mode);
            // For any mode other than 1 or 2 the toggles keep their previous state, while
            // SetLayout has already deactivated both layouts.
            switch (_mode)
            {
                case 1:
                    model0.isOn = false;
                    model1.isOn = true;
                    break;
                case 2:
                    model0.isOn = true;
                    model1.isOn = false;
                    break;
            }
            IsCanShow = true;
        }

        void SetLayout(int mode)
        {
            _mode = mode;
            // layout1 belongs to mode 2 and layout2 to mode 1.
            layout1.SetActive(mode == 2);
            layout2.SetActive(mode == 1); 
            UIEventDispatcher.GetInstance().GetMainUI<UILogic.MainUILogic.ControllerBtn>().Refresh();
        }

        string GetOptionText(int mode)
        {
            // Example: mode 1 gives the translated mobile_control_mode text, a space, then "01".
            return LocalizationManager.GetTranslation("mobile_control_mode") + " " + mode.ToString().PadLeft(2, '0');
        }

        void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }
    }
}
