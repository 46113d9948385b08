/*
 * Runs the mail window: it requests the mail list from the server, builds one list row per mail
 * and shows the selected mail's text, dates and rewards. Selecting a row stores the mail's id and
 * data, and the read, claim and delete buttons send UseMailMessage requests for that id. Every
 * reply arrives through UseMailCallBackSuccess, which first consumes outstanding read replies and
 * then uses _OperateType to know what the last claim or delete was. A successful claim removes the
 * row, opens the reward popup and adds the rewards to the local currency and account values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    [DisallowMultipleComponent]
    public class MailPanel : CommonPanel
    {
        public Button CloseBtn;
        public MailItem ItemRenderer;
        public GameObject RewardItem;
        public Text MailTitle;
        public Text MailContent;
        public Text MailLeftTime;
        public Text MailCreateTime;
        public Button GetRewardBtn;
        public Button DeleteBtn;

        /// <summary>
        /// Id of the mail last picked in the list; every UseMailMessage this panel sends targets
        /// it.
        /// </summary>
        private long _SelectedMailId;

        private List<MailItem> _itemList = new List<MailItem>();

        /// <summary>
        /// Last action sent: 0 read, 1 claim, 2 delete. UseMailCallBackSuccess reads it to decide
        /// what the reply means.
        /// </summary>
        private int _OperateType;

        /// <summary>
        /// Number of read requests sent whose reply has not come back yet.
        /// </summary>
        private int _pendingReadCount;

        /// <summary>
        /// Reward list of the selected mail, passed to the reward popup after a successful claim.
        /// </summary>
        private List<MailRewardData> showDataList;

        public GameObject NoEmptyTrans;
        public GameObject EmptyTrans;

        public ShowMailRewardView ShowView;
        /// <summary>
        /// Selected mail; AddRewardData credits its rewards after a claim succeeds.
        /// </summary>
        private MailData _curMailData;

        private void Start()
        {
            CloseBtn.onClick.AddListener(OnClose);
            GetRewardBtn.onClick.AddListener(OnGet);
            DeleteBtn.onClick.AddListener(OnDelete);
        }

        /// <summary>
        /// Sends a delete request; the row is removed only when a successful reply comes back.
        /// </summary>
        private void OnDelete()
        {
            _OperateType = 2;
            var operateMail = new UseMailMessage(_SelectedMailId, 2);
            NetManager.GetInstance().SendCmdRequest(operateMail);
        }

        /// <summary>
        /// Sends a claim request for the selected mail; the rewards are applied in
        /// UseMailCallBackSuccess.
        /// </summary>
        private void OnGet()
        {
            var curAccountInfo = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
            var curLevel = DataConfigManager.GetInstance().GetConfigData<PlayerLevelConfigData>("player_level_data")
                .GetPlayerLevel(curAccountInfo.roleData.level);
            _OperateType = 1;
            var operateMail = new UseMailMessage(_SelectedMailId, 1);
            NetManager.GetInstance().SendCmdRequest(operateMail);
        }

        /// <summary>
        /// Alert-close handler that sends a claim only when the player confirms with OK.
        /// </summary>
        private void SendGetMessage(AlertCloseType obj)
        {
            if (obj == AlertCloseType.OK)
            {
                _OperateType = 1;
                var operateMail = new UseMailMessage(_SelectedMailId, 1);
                NetManager.GetInstance().SendCmdRequest(operateMail);
            }
        }

        /// <summary>
        /// Marks a read as sent and raises the pending count, so its reply is skipped rather than
        /// treated as a claim or delete.
        /// </summary>
        private void SendReadMessage()
        {
            _OperateType = 0;
            _pendingReadCount++;
            var operateMail = new UseMailMessage(_SelectedMailId, 0);
            NetManager.GetInstance().SendCmdRequest(operateMail);
        }

        /// <summary>
        /// The count is reset before subscribing, so replies belonging to an earlier showing are
        /// not counted. The list request is sent last, after CallBackSuccess is subscribed to
        /// receive it.
        /// </summary>
        protected override void OnShow()
        {
            _pendingReadCount = 0;
            _gameManager.GetModule<MailModule>().OnMailListSuccess += CallBackSuccess;
            _gameManager.GetModule<MailModule>().OnMailUseSuccess += UseMailCallBackSuccess;
            
            var message = new MailListMessage();
            NetManager.GetInstance().SendCmdRequest(message);
        }
        
        /// <summary>
        /// Unsubscribes first, so the list requested here reaches the module but not this panel.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            _gameManager.GetModule<MailModule>().OnMailListSuccess -= CallBackSuccess;
            _gameManager.GetModule<MailModule>().OnMailUseSuccess -= UseMailCallBackSuccess;
            
            var message = new MailListMessage();
            NetManager.GetInstance().SendCmdRequest(message);
        }

        private void ResetInfoUI()
        {
            MailTitle.text = "";
            MailContent.text = "";
            MailLeftTime.text = "";
            GetRewardBtn.gameObject.SetActive(false);
            DeleteBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Turns a millisecond timestamp into a local DateTime. Appending "0000" multiplies the
        /// value by 10000 to get 100-nanosecond ticks, for example 1500 ms becomes 15000000 ticks,
        /// which is 1.5 seconds after the local-time epoch.
        /// </summary>
        public static DateTime ConvertLongDateTime(long d)
        {
            var epoch = new DateTime(1970, 1, 1);
            epoch = TimeZone.CurrentTimeZone.ToLocalTime(epoch);
            var lTime = long.Parse(d + "0000");
            var toNow = new TimeSpan(lTime);
            return epoch.Add(toNow);
        }

        /// <summary>
        /// 成功使用邮件回调
        /// </summary>
        private void UseMailCallBackSuccess(UseMaiCallBackMessage obj)
        {
            // A reply to an earlier read request needs no follow-up, even if a claim or delete
            // was sent after it.
            if (_pendingReadCount > 0)
            {
                // Replies are assumed to arrive in send order, so each pending read consumes the
                // oldest reply.
                _pendingReadCount--;
                return;
            }

            // Failed replies change nothing in the UI.
            if (obj.Flat)
            {
                switch (_OperateType)
                {
                    // 查看
                    case 0:

                        break;
                    // 领取
                    case 1:
                        // The row is removed first, so CheckMailIsEmpty sees the updated count.
                        RmoveItemFormUIMailUIList();
                        ResetInfoUI();
                        ClearRewardItemList();
                        CheckMailIsEmpty();
                        // The popup receives the reward list saved when the mail was selected;
                        // AddRewardData then credits the same rewards from _curMailData.
                        ShowView.SetData(showDataList);
                        AddRewardData();
                        break;
                    // 删除
                    case 2:
                        // Delete has the same UI cleanup as claim but shows no popup and credits
                        // nothing.
                        RmoveItemFormUIMailUIList();
                        ResetInfoUI();
                        ClearRewardItemList();
                        CheckMailIsEmpty();
                        break;
                }
            }
        }

        /// <summary>
        /// Credits claimed rewards on the client. Coin and Diamond add Num to the current currency
        /// count, ResurrectionNum adds to relivePoint, and Vigor is only dispatched as a
        /// RewardEvent. Any other type is skipped.
        /// </summary>
        private void AddRewardData()
        {
            
            foreach (var data in _curMailData.RewardDataList)
            {
                var type = data.Type;
                switch (type)
                {
                    case MailRewardDataType.Coin:
                        var curCoinNum = _gameManager.GetModule<CurrencyModule>()
                            .GetCurrencyCount(CurrencyType.Coin);
                        _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, curCoinNum + data.Num);
                        break;
                    case MailRewardDataType.Diamond:
                        var curDiamondNum = _gameManager.GetModule<CurrencyModule>()
                            .GetCurrencyCount(CurrencyType.Diamond);
                        _gameManager.GetModule<CurrencyModule>()
                            .SetCurrency(CurrencyType.Diamond, curDiamondNum + data.Num);
                        break;
                    case MailRewardDataType.ResurrectionNum:
                        GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.relivePoint +=
                            data.Num;
                        break;
                    case MailRewardDataType.Vigor:
                        GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter()
                            .DispatchEvent(new RewardEvent(data.Type, data.Num));
                        break;
                }
            }
        }

        /// <summary>
        /// Only switches to the empty view; it never switches back, because CallBackSuccess does
        /// that when a list arrives.
        /// </summary>
        private void CheckMailIsEmpty()
        {
            if (_itemList.Count == 0)
            {
                NoEmptyTrans.SetActive(false);
                EmptyTrans.SetActive(true);
            }
        }

        /// <summary>
        /// Returning right after Remove ends the foreach, so the list is never enumerated after it
        /// has changed.
        /// </summary>
        private void RmoveItemFormUIMailUIList()
        {
            foreach (var data in _itemList)
            {
                if (data.Data.Id == _SelectedMailId)
                {
                    var gameObject = data.gameObject;
                    _itemList.Remove(data);
                    Destroy(gameObject);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from the server reply. With TotalNum 0 the method returns before
        /// the old rows are destroyed.
        /// </summary>
        private void CallBackSuccess(MailListCallbackMessage obj)
        {
            if (obj.TotalNum == 0)
            {
                NoEmptyTrans.SetActive(false);
                EmptyTrans.SetActive(true);
                return;
            }

            NoEmptyTrans.SetActive(true);
            EmptyTrans.SetActive(false);
            foreach (var item in _itemList)
            {
                Destroy(item.gameObject);
            }

            _itemList.Clear();
            foreach (var data in obj.datas)
            {
                var item = Instantiate(ItemRenderer);
                item.gameObject.SetActive(true);
                item.transform.SetParent(ItemRenderer.transform.parent, false);
                var itemData = new MailData();
                itemData.Title = data.Title;
                itemData.Content = data.Message;
                // Divides by 86400000 ms per day, truncating to whole days, for example 172800000
                // becomes 2.
                itemData.LeftTime = data.ExpireTime / 86400000;
                itemData.CreateTime = data.CreateTime;
                itemData.Id = data.Id;
                itemData.Status = data.Status;
                // PropIdStrs holds comma-separated "id:count" pairs, for example "1001:5,1002:1"
                // gives two rewards, id 1001 with count 5 and id 1002 with count 1. The reward
                // type is the item's config TypeID.
                if (data.PropIdStrs != "")
                {
                    var rewardData = data.PropIdStrs.Split(',');

                    itemData.RewardDataList = new List<MailRewardData>();
                    for (int i = 0; i < rewardData.Length; i++)
                    {
                        var reward = new MailRewardData();
                        reward.Id = int.Parse(rewardData[i].Split(':')[0]);
                        reward.Num = int.Parse(rewardData[i].Split(':')[1]);
                        var itemConfigData = _gameManager.GetManager<DataConfigManager>()
                            .GetConfigData<ItemConfigData>("item_data");
                        reward.Type = (MailRewardDataType)itemConfigData.GetItemDataById(reward.Id).TypeID;
                        itemData.RewardDataList.Add(reward);
                    }

                    itemData.MailTypes = MailType.RewardMail;
                }
                else
                {
                    // Mail without rewards still gets an empty list, so later loops over
                    // RewardDataList need no null check.
                    itemData.RewardDataList = new List<MailRewardData>();
                    itemData.MailTypes = MailType.TextMail;
                }

                item.SetData(itemData);
                item.ToggleEvent += OnToggleClick;
                _itemList.Add(item);
            }

            // The template is hidden after the clones are built; each clone was already made
            // active above.
            ItemRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reward icons built for the selected mail; they are destroyed before a new mail is shown
        /// and after claim or delete.
        /// </summary>
        private List<GameObject> rewardItemList = new List<GameObject>();

        private void ClearRewardItemList()
        {
            foreach (var data in rewardItemList)
            {
                Destroy(data);
            }

            rewardItemList.Clear();
        }

        /// <summary>
        /// Shows a mail and prepares its buttons. Only a text mail is marked read on open, and the
        /// read request is sent only while Status is 0. Status is then set to 1 locally, so
        /// reopening the mail does not send it again.
        /// </summary>
        private void OnToggleClick(MailData data)
        {
            _SelectedMailId = data.Id;
            showDataList = data.RewardDataList;
            _curMailData = data;
            if (data.MailTypes == MailType.TextMail)
            {
                if (data.Status == 0)
                {
                    SendReadMessage();
                    data.Status = 1;
                }

                foreach (var item in _itemList)
                {
                    if (item.Data.Id == _SelectedMailId)
                    {
                        item.HideNewFlag();
                        break;
                    }
                }
            }


            // A reward mail shows only the claim button and a text mail shows only delete.
            if (data.MailTypes == MailType.RewardMail)
            {
                GetRewardBtn.gameObject.SetActive(true);
                DeleteBtn.gameObject.SetActive(false);
            }
            else if (data.MailTypes == MailType.TextMail)
            {
                GetRewardBtn.gameObject.SetActive(false);
                DeleteBtn.gameObject.SetActive(true);
            }

            ClearRewardItemList();
            MailTitle.text = data.Title;
            MailContent.text = data.Content.Replace("<br>", "\n").Replace("\\u00A0", "\u00A0");
            var leftDayStr = "剩余天数";
            var leftDaysText = data.LeftTime.ToString();
            if (data.CreateTime == 0)
            {
                MailCreateTime.text = "";
            }
            else
            {
                var tempDateTime = ConvertLongDateTime(data.CreateTime);
                // Keeps the text before the first space of the culture's default format, which is
                // the date part, then swaps "/" for ".".
                string tempTime = tempDateTime.ToString().Split(' ')[0];
                tempTime = tempTime.Replace("/", ".");
                MailCreateTime.text = "[" + tempTime + "]";
            }

            var labelColor = "FFFFFF";
            var valueColor = "FFE096";
            // Uses Unity rich-text color tags: the label is white and the day count is gold.
            MailLeftTime.text = "<color=#" + labelColor + ">" + leftDayStr + "</color>: <color=#" +
                                valueColor + ">" + leftDaysText + "</color>";
            var itemConfigData = _gameManager.GetManager<DataConfigManager>()
                .GetConfigData<ItemConfigData>("item_data");
            foreach (var item in data.RewardDataList)
            {
                var obj = Instantiate(RewardItem);
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(RewardItem.transform.parent, false);
                var pic = obj.transform.GetComponent<Image>();

                obj.transform.Find("Name").GetComponent<Text>().text =
                    LocalizationManager.GetTranslation(itemConfigData.GetItemDataById(item.Id).Name);
                var iconPath =
                    GameConfigData.GetImageRootPath(Path.Combine("Item",
                        itemConfigData.GetItemDataById(item.Id).IconPath));
                pic.sprite = ResourceModule.CreateUISprite(iconPath,
                    pic.rectTransform.rect);
                obj.transform.Find("Num").GetComponent<Text>().text = "x" + item.Num;
                rewardItemList.Add(obj);
            }

            // The template is hidden after cloning, as with the mail row template.
            RewardItem.SetActive(false);
        }

        private void OnClose()
        {
            Hide();
        }
    }
}
