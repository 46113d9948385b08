/*
 * Shows the key-binding page with four HotKeySettingItem rows, two for game actions and two for
 * editor actions, each loaded from HotKeyModule. Each show reloads the rows, while the conflict
 * checks and event handlers are attached only on the first show. A row change writes its key pair
 * into HotKeyModule at once, and a confirmation saves all bindings and shows a success prompt. The
 * default button restores and saves the default bindings once the player approves.
 */
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Module.System;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine.UI;
using UnityEngine;


namespace Script.UILogic.Setting
{
    public class KeySettingPanel : CommonPanel, SettingInfoInterface
    {
        public Button closeBtn;
        public Common.UText infoText;

        public HotKeySettingItem JumpKey;

        public HotKeySettingItem AttackKey;


        public HotKeySettingItem EraseKey;
        public HotKeySettingItem CopyKey;

        public Button DefaultBtn;

        /// <summary>
        /// Set on the first show, so later shows do not subscribe the handlers again. A second
        /// subscription would save and prompt twice for each confirmation.
        /// </summary>
        private bool _keyInfoInited;

        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            DefaultBtn.onClick.AddListener(OnDefault);
        }

        private void OnDefault()
        {
            Alert.ShowWithKey("setting_confirm_set_default", AlertShowType.OK_Cancel,
                null, OnUserDefault);
        }

        /// <summary>
        /// Receives how the alert was closed; only OK resets the bindings.
        /// </summary>
        private void OnUserDefault(AlertCloseType obj)
        {
            if (obj == AlertCloseType.OK)
            {
                // Saves the defaults first, then reloads the rows so they show them.
                HotKeyModule.SaveByDefault();
                InitKeyView();
            }
        }

        private void InitKeyView()
        {
            JumpKey.SetKey(HotKeyModule.GetGameHotKeyList(HotKeyActionDefine.Jump));
            AttackKey.SetKey(HotKeyModule.GetGameHotKeyList(HotKeyActionDefine.Attack));

            EraseKey.SetKey(HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Erase));
            CopyKey.SetKey(HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Copy));
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Rows are filled before the handlers are attached; SetKey raises no events in either
            // case.
            InitKeyView();
            InitKeyInfo();
        }

        private void InitKeyInfo()
        {
            if (_keyInfoInited)
                return;
            _keyInfoInited = true;

            // Game actions are checked with CheckPlayKey and editor actions with CheckEditKey, so
            // each group is checked against its own bindings.
            JumpKey.CheckingFunc = CheckPlayKey;
            JumpKey.KeyModEvent += OnModJump;
            JumpKey.KeyConfirmEvent += OnKeyConfirm;


            AttackKey.CheckingFunc = CheckPlayKey;
            AttackKey.KeyModEvent += OnModAttack;
            AttackKey.KeyConfirmEvent += OnKeyConfirm;


            EraseKey.CheckingFunc = CheckEditKey;
            EraseKey.KeyModEvent += OnModErase;
            EraseKey.KeyConfirmEvent += OnKeyConfirm;

            CopyKey.CheckingFunc = CheckEditKey;
            CopyKey.KeyModEvent += OnModCopy;
            CopyKey.KeyConfirmEvent += OnKeyConfirm;
        }

        private void OnModCopy(string key1, string key2)
        {
            // key2 may be null when the row holds a single key, because SetKey2 clears it.
            HotKeyModule.ModKeyList(HotKeyActionDefine.Copy, new[] {key1, key2});
        }

        private void OnModErase(string key1, string key2)
        {
            HotKeyModule.ModKeyList(HotKeyActionDefine.Erase, new[] {key1, key2});
        }

        private bool CheckEditKey(string keyString)
        {
            // An editor key is accepted only when HotKeyModule reports it as neither an editor key
            // nor a system key.
            return !(HotKeyModule.IsEditorKey(keyString) || HotKeyModule.IsSystemKey(keyString));
        }

        private void OnModJump(string key1, string key2)
        {
            HotKeyModule.ModKeyList(HotKeyActionDefine.Jump, new[] {key1, key2});
        }

        private void OnModAttack(string key1, string key2)
        {
            HotKeyModule.ModKeyList(HotKeyActionDefine.Attack, new[] {key1, key2});
        }

        private void OnKeyConfirm(string key1, string key2)
        {
            // The pair is already in HotKeyModule through the change event sent just before; this
            // step only saves it and shows the success prompt.
            PromptText.ShowWithKey("setting_key_success", PromptTextPosition.Up);
            HotKeyModule.Save();
        }

        private bool CheckPlayKey(string keyString)
        {
            // A game key is accepted only when HotKeyModule.IsGameKey returns false for it.
            return !HotKeyModule.IsGameKey(keyString);
        }

        private void OnClose()
        {
            Hide();
        }

        public void CloseInfo()
        {
            infoText.gameObject.SetActive(false);
        }

        /// <summary>
        /// SetInfo shows the given text as it is, while SetInfoKey shows the localized text for a
        /// term.
        /// </summary>
        public void SetInfo(string text)
        {
            infoText.gameObject.SetActive(true);
            infoText.text = text;
        }

        public void SetInfoKey(string text)
        {
            infoText.gameObject.SetActive(true);
            infoText.SetTerm(text);
        }
    }
}
