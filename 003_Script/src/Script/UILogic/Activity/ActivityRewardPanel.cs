/*
 * Pops up the rewards granted by a login or mystical activity and applies them to the local player
 * state. It listens for the named event ActivityRewardEvent.ShowEvent. Each event lays out one row
 * per reward entry, reusing rows pooled by list position, and then shows the panel. Each reward's
 * item type decides which local value it adds to. An effect transform spins on every Update, and
 * the confirm button only hides the panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Account;
using Script.UILogic.Common;
using Script.UILogic.Shop;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Activity
{
    public class ActivityRewardPanel : CommonPanel
    {
        public Button ConfirmBtn;
        public ActivityRewardItem Item;
        public Transform Grid;
        public Transform EffectTrans;
        /// <summary>
        /// Row pool keyed by position in the reward list. This panel never destroys rows; it only
        /// hides and refills them, so the pool grows to the longest list seen.
        /// </summary>
        private Dictionary<int, ActivityRewardItem> m_ActivityRewardItemDic = new Dictionary<int, ActivityRewardItem>();

        public override int GetLayerIndex()
        {
            return 4;
        }

        protected override void OnInited()
        {
            base.OnInited();
            AddListener();
        }

        /// <summary>
        /// Turns the effect by 2 degrees about z each frame, so one full turn takes 180 frames.
        /// </summary>
        private void Update()
        {
            RotateEffect(new Vector3(0, 0, -2));
        }

        /// <summary>
        /// Multiplies the current rotation by the step on the right, which applies the step about
        /// the effect's own local axes.
        /// </summary>
        public void RotateEffect(Vector3 rotate)
        {
            Quaternion src = EffectTrans.rotation;
            Quaternion dst = Quaternion.Euler(rotate);
            dst = src * dst;
            EffectTrans.rotation = Quaternion.Euler(dst.eulerAngles);
        }

        /// <summary>
        /// Registration by event name is undone in OnDestroy, so a destroyed panel stops receiving
        /// reward events.
        /// </summary>
        private void AddListener()
        {
            ConfirmBtn.onClick.AddListener(OnConfirm);
            _gameApplication.AddEventListener("ActivityRewardEvent.ShowEvent", OnActivityReward);
        }

        private void RemoveListener()
        {
            ConfirmBtn.onClick.RemoveListener(OnConfirm);
            _gameApplication.RemoveListener("ActivityRewardEvent.ShowEvent", OnActivityReward);
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        private void OnActivityReward(CoreEvent obj)
        {
            // The event is cast to ActivityRewardEvent, and Data.Message is later cast according
            // to Data.Type, so the message type must match that type.
            ActivityRewardData data = (obj as ActivityRewardEvent).Data;
            ItemConfigData itemConfig =
                GameManager.GetInstance().GetManager<DataConfigManager>().GetConfigData<ItemConfigData>("item_data");
            // All pooled rows are hidden first, so rows beyond the new list stay hidden. For
            // example, after a 3-item reward, a 2-item reward refills rows 0 and 1 and leaves row
            // 2 hidden.
            foreach (var pair in m_ActivityRewardItemDic)
            {
                pair.Value.Hide();
            }
            switch (data.Type)
            {
                case ActivityType.Login:
                    LoginActivityReceiveCallbackMessage loginMessage = data.Message as LoginActivityReceiveCallbackMessage;
                    for (int i = 0; i < loginMessage.list.Length; i++)
                    {
                        // Each list entry is a pair: index 0 holds the item id and index 1 holds
                        // the count.
                        int itemId = loginMessage.list[i][0];
                        int itemCount = loginMessage.list[i][1];
                        ActivityRewardItem item = null;
                        m_ActivityRewardItemDic.TryGetValue(i, out item);
                        if (item == null)
                        {
                            item = Instantiate(Item);
                            item.transform.SetParent(Grid);
                            m_ActivityRewardItemDic.Add(i, item);
                        }
                        ItemData itemCfgData = itemConfig.GetItemDataById(itemId);
                        // The label shows the translated item name followed by the count; a count
                        // of 3 ends in "X3".
                        item.Name.text = $"{LocalizationManager.GetTranslation(itemCfgData.Name)}  X{itemCount}";
                        string iconPath = GameConfigData.GetImageRootPath(Path.Combine("Item",itemConfig.GetItemDataById(itemId).IconPath));
                        item.Icon.sprite = ResourceModule.CreateUISprite(iconPath, item.Icon.rectTransform.rect);
                        item.Show();
                        // The reward is applied locally according to the item's TypeID, cast to
                        // MailRewardDataType.
                        AddRewardData((MailRewardDataType)itemCfgData.TypeID, itemCount);
                    }
                    break;
                // Uses the same layout and reward logic as the login case, read from the mystical
                // message.
                case ActivityType.Mystical:
                    MysticalActivityReceiveCallbackMessage mysticalMessage = data.Message as MysticalActivityReceiveCallbackMessage;
                    for (int i = 0; i < mysticalMessage.list.Length; i++)
                    {
                        int itemId = mysticalMessage.list[i][0];
                        int itemCount = mysticalMessage.list[i][1];
                        ActivityRewardItem item = null;
                        m_ActivityRewardItemDic.TryGetValue(i, out item);
                        if (item == null)
                        {
                            item = Instantiate(Item);
                            item.transform.SetParent(Grid);
                            m_ActivityRewardItemDic.Add(i, item);
                        }
                        ItemData itemCfgData = itemConfig.GetItemDataById(itemId);
                        item.Name.text = $"{LocalizationManager.GetTranslation(itemCfgData.Name)}  X{itemCount}";
                        string iconPath = GameConfigData.GetImageRootPath(Path.Combine("Item",itemConfig.GetItemDataById(itemId).IconPath));
                        item.Icon.sprite = ResourceModule.CreateUISprite(iconPath, item.Icon.rectTransform.rect);
                        item.Show();
                        AddRewardData((MailRewardDataType)itemCfgData.TypeID, itemCount);
                    }
                    break;
            }
            Show();
        }

        /// <summary>
        /// Coin and diamond are set to their current count plus num; for example, 500 coins and a
        /// reward of 20 give 520. A resurrection reward adds to the role's relivePoint directly.
        /// Vigor is not changed here; a RewardEvent is dispatched to the UI event centre instead.
        /// Any other type changes nothing.
        /// </summary>
        private void AddRewardData(MailRewardDataType type, int num)
        {
            switch (type)
            {
                case MailRewardDataType.Coin:
                    long coin = _gameManager.GetModule<CurrencyModule>().GetCurrencyCount(CurrencyType.Coin);
                    _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, coin + num);
                    break;
                case MailRewardDataType.Diamond:
                    long diamond = _gameManager.GetModule<CurrencyModule>().GetCurrencyCount(CurrencyType.Diamond);
                    _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, diamond + num);
                    break;
                case MailRewardDataType.ResurrectionNum:
                    GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.relivePoint += num;
                    break;
                case MailRewardDataType.Vigor:
                    GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter()
                        .DispatchEvent(new RewardEvent(type, num));
                    break;
            }
        }

        private void OnConfirm()
        {
            Hide();
        }
    }
}
