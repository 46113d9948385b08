/*
 * Displays the daily login reward list. Awake registers handlers for the data reply and the claim
 * reply. Show requests the data, and each reply is stored and drawn by Refresh. Refresh reuses or
 * creates one row for each day, up to maxDays, fills it from the login reward config and marks
 * each row as claimed, claimable or not yet available. After a successful claim, the stored
 * message is updated locally, the list is redrawn and an event is sent so the reward can be shown.
 * Whether a claim is available is reported through OnRedPoint.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Net;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 登录行为面板
/// </summary>
public class LoginRewardPanel : MonoBehaviour
{
    /// <summary>
    /// Cache of rows by zero-based day index, reused across refreshes.
    /// </summary>
    private Dictionary<int, LoginItem> m_LoginItemDic = new Dictionary<int, LoginItem>();

    /// <summary>
    /// Template row; it is kept hidden and only cloned.
    /// </summary>
    public LoginItem m_Item;
    public Transform m_Grid;
    private NetResponseHandler<LoginActivityDataCallbackMessage> m_LoginActivityDataResponse;
    private NetResponseHandler<LoginActivityReceiveCallbackMessage> m_LoginActivityReceiveResponse;
    /// <summary>
    /// Latest data reply. Refresh and the claim callback both need it to be set.
    /// </summary>
    private LoginActivityDataCallbackMessage m_LoginActivityMessage;

    /// <summary>
    /// Receives the reply's flat flag, which is true when today's reward can be claimed.
    /// </summary>
    public Action<bool> OnRedPoint;

    void Awake()
    {
        AddListener();
    }

    void Start()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
        NetManager.GetInstance().SendCmdRequest(new LoginActivityDataMessage());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        RemoveListener();
    }

    private void AddListener()
    {
        if (m_LoginActivityDataResponse == null)
        {
            m_LoginActivityDataResponse = new NetResponseHandler<LoginActivityDataCallbackMessage>(CmdId.LoginActivityData);
            m_LoginActivityDataResponse.OnSuccessEvent += OnLoginActivityDataCallback;
        }

        if (m_LoginActivityReceiveResponse == null)
        {
            m_LoginActivityReceiveResponse = new NetResponseHandler<LoginActivityReceiveCallbackMessage>(CmdId.LoginActivityReceive);
            m_LoginActivityReceiveResponse.OnSuccessEvent += OnLoginActivityReceiveCallback;
        }
    }
    private void RemoveListener()
    {
        if (m_LoginActivityDataResponse != null)
        {
            m_LoginActivityDataResponse.OnSuccessEvent -= OnLoginActivityDataCallback;
            NetManager.GetInstance().RemoveHandler(CmdId.LoginActivityData); 
        }

        if (m_LoginActivityReceiveResponse != null)
        {
            m_LoginActivityReceiveResponse.OnSuccessEvent -= OnLoginActivityReceiveCallback;
            NetManager.GetInstance().RemoveHandler(CmdId.LoginActivityReceive);
        }
    }

    /// <summary>
    /// 收到登录活动返回消息
    /// </summary>
    /// <param name="message"></param>
    private void OnLoginActivityDataCallback(LoginActivityDataCallbackMessage message)
    {
        m_LoginActivityMessage = message;
        Refresh();
    }

    /// <summary>
    /// 领取到登录活动返回消息
    /// </summary>
    /// <param name="message"></param>
    private void OnLoginActivityReceiveCallback(LoginActivityReceiveCallbackMessage message)
    {
        // Only a successful claim changes state. The stored data is marked as claimed and days
        // goes up by one, so the row just claimed shows as claimed without a new request.
        if (message.flat)
        {
            m_LoginActivityMessage.flat = false;
            m_LoginActivityMessage.days = m_LoginActivityMessage.days + 1;
            Refresh();
            ActivityRewardData rewardData = new ActivityRewardData()
            {
                Type = ActivityType.Login,
                Message = message,
            };

            // Sends the claim reply to the application so the reward can be shown.
            GameManager.GetInstance().GetApplication().DispatchEvent(new ActivityRewardEvent("ActivityRewardEvent.ShowEvent", rewardData));
        }
    }

    public void Refresh()
    {
        m_Item.Hide();
        // All rows are hidden first, so rows past a smaller maxDays stay hidden.
        foreach (KeyValuePair<int, LoginItem> item in m_LoginItemDic)
        {
            item.Value.Hide();
        }
        bool flat = m_LoginActivityMessage.flat;
        for (int i = 0; i < m_LoginActivityMessage.maxDays; ++i)
        {
            LoginItem item = null;
            m_LoginItemDic.TryGetValue(i, out item);
            if (item == null)
            {
                item = Instantiate(m_Item);
                item.transform.SetParent(m_Grid, false);
                m_LoginItemDic.Add(i, item);
            }

            LoginRewardConfigData configData = DataConfigManager.GetInstance().GetConfigData<LoginRewardConfigData>("login_reward_data");
            // Config days are numbered from 1, so row i shows day i + 1.
            LoginRewardData rewardData = configData.GetLoginRewardData(i + 1);

            item.SetTitle($"第{rewardData.Days}天");
            item.SetName(rewardData.RewardName);
            item.SetIcon(rewardData.IconPath);
            item.SetData(rewardData);
            int days = m_LoginActivityMessage.days;
            //领取完 活动继续prefab
            if (flat)
            {
                // When a claim is available, rows before days are claimed, row days is claimable
                // and later rows are not yet available. For example, days 2 makes rows 0 and 1
                // claimed, row 2 claimable and row 3 onward unavailable.
                if (i > days)
                {
                    item.SetPickType(LoginItem.PickType.PT_NotPick);//pick不能领取
                }
                else if (i == days)
                {
                    item.SetPickType(LoginItem.PickType.PT_Pick);      //能领，没领     
                }
                else
                {
                    item.SetPickType(LoginItem.PickType.PT_HavePick);  //已领取 
                }
            }
            else  //未完成 今日活动领取完毕  明天继续
            {
                // When no claim is available, rows before days are claimed and the rest are not
                // yet available. For example, days 3 after a claim makes rows 0–2 claimed.
                if (i >= days)
                {
                    item.SetPickType(LoginItem.PickType.PT_NotPick);   //没领
                }
                else
                {
                    item.SetPickType(LoginItem.PickType.PT_HavePick);  //已领取 
                }
            }
            item.Show();
        }

        // The badge follows flat, so the activity panel shows it only while a claim is available.
        OnRedPoint?.Invoke(flat);
    }
}
