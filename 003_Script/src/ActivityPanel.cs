/*
 * Runs the activity window. Two toggle tabs switch between the mystical gift panel (tab 0) and the
 * login reward panel (tab 1). Badge state for each tab is kept in a dictionary and merged into one
 * flag for outside listeners. Listeners are added in Awake and removed in OnDestroy, and the tab
 * toggles are wired in Start. After a successful login, red-point ids from the role data seed the
 * badges; after that, the child panels push their own changes through their OnRedPoint callbacks.
 * Showing the window requests the activity list, and the reply reveals the tabs for the activities
 * the server returns.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 活动面板
/// </summary>
public class ActivityPanel : MonoBehaviour
{
    /// <summary>
    /// Last known badge state for each activity type. SetRedPoint writes it and RefreshRedPoint
    /// reads it.
    /// </summary>
    private Dictionary<ActivityType, bool> m_RedPointDic = new Dictionary<ActivityType, bool>();
    public Toggle[] MenuItems;
    public MysticalRewardPanel m_MysticalReward;
    public LoginRewardPanel m_LoginReward;
    /// <summary>
    /// Receives the merged flag, which is true when any activity has a badge on.
    /// </summary>
    public Action<bool> OnRedPoint;
    public Toggle LoginActivity;
    public Toggle MysticalActivity;
    /// <summary>
    /// Created once in AddListener for the ActivityList command; its success event delivers the
    /// list reply.
    /// </summary>
    private NetResponseHandler<ActivityListMessage> m_ActivityListDataResponse;
    /// <summary>
    /// 活动最终状态，有新活动为true没有为false
    /// </summary>
    private bool activityHaveNew;

    private void OnDestroy()
    {
        RemoveListener();
        GameManager.GetInstance().GetModule<AccountModule>().LoginSuccessedEvent -= OnLogin;
    }

    private void OnActivityListDataCallback(ActivityListMessage message)
    {
        // Only the Login and Mystical ids are recognised and other ids are ignored. Tabs are only
        // switched on here, never hidden again.
        foreach (var id in message.list)
        {
            if (id == (int)ActivityType.Login)//登录
            {
                LoginActivity.gameObject.SetActive(true);
            }
            else if (id == (int)ActivityType.Mystical)//神秘礼包
            {
                MysticalActivity.gameObject.SetActive(true);
            }
        }
    }

    private void Awake()
    {
        AddListener();
        GameManager.GetInstance().GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;
    }

    private void Start()
    {
        InitMenu();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Turning on the first tab goes through the listener added in InitMenu, so the mystical
        // panel becomes the visible one.
        MenuItems[0].isOn = true;
        NetManager.GetInstance().SendCmdRequest(new GetActivityListMessage());
    }

    private void OnLogin()
    {
        Init();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddListener()
    {
        m_MysticalReward.OnRedPoint += OnMysticalRedPoint;
        m_LoginReward.OnRedPoint += OnLoginRedPoint;
        // The null check stops a second call from creating another handler for the same command.
        if (m_ActivityListDataResponse == null)
        {
            m_ActivityListDataResponse = new NetResponseHandler<ActivityListMessage>(CmdId.ActivityList);
            m_ActivityListDataResponse.OnSuccessEvent += OnActivityListDataCallback;
        }
    }

    private void RemoveListener()
    {
        m_MysticalReward.OnRedPoint -= OnMysticalRedPoint;
        m_LoginReward.OnRedPoint -= OnLoginRedPoint;
        if (m_ActivityListDataResponse != null)
        {
            m_ActivityListDataResponse.OnSuccessEvent -= OnActivityListDataCallback;
            // Also removes the command's registration from NetManager, not only this object's
            // subscription.
            NetManager.GetInstance().RemoveHandler(CmdId.ActivityList);
        }
    }

    /// <summary>
    /// 刷新
    /// </summary>
    private void Init()
    {
        var accountModule = GameManager.GetInstance().GetModule<AccountModule>();
        var roleData = accountModule.CurrentAccount.roleData;
        // Needs a logged-in account with role data. The returned ids are compared with the integer
        // values of ActivityType.
        var redPointList = roleData.GetActivityRedPoints();
        SetRedPoint(ActivityType.Login, redPointList.Contains((int)ActivityType.Login));
        SetRedPoint(ActivityType.Mystical, redPointList.Contains((int)ActivityType.Mystical));
        RefreshRedPoint();
    }

    /// <summary>
    /// 初始化菜单
    /// </summary>
    private void InitMenu()
    {
        MenuItems[0].onValueChanged.AddListener(OnMysticalReward);
        MenuItems[1].onValueChanged.AddListener(OnLoginReward);
        // Called directly so the mystical panel is shown without waiting for a toggle event.
        OnMysticalReward(true);
    }

    /// <summary>
    /// 设置红点
    /// </summary>
    /// <param name="active"></param>
    private void SetRedPoint(ActivityType type, bool value)
    {
        // Adds the key on first use and overwrites it after that, so each type has exactly one
        // entry.
        if (!m_RedPointDic.ContainsKey(type))
        {
            m_RedPointDic.Add(type, value);
        }
        else m_RedPointDic[type] = value;

        switch (type)
        {
            case ActivityType.Login:
                // The Login badge sits on tab 1 and the Mystical badge on tab 0, matching
                // InitMenu. Each toggle needs a child named newIcon.
                MenuItems[1].transform.Find("newIcon").gameObject.SetActive(value);
                break;
            case ActivityType.Mystical:
                MenuItems[0].transform.Find("newIcon").gameObject.SetActive(value);
                break;
        }
    }

    private void OnMysticalReward(bool arg0)
    {
        if (arg0)
        {
            m_MysticalReward.Show();
            m_LoginReward.Hide();
        }
    }

    private void OnLoginReward(bool arg0)
    {
        if (arg0)
        {
            m_LoginReward.Show();
            m_MysticalReward.Hide();
        }
    }

    /// <summary>
    /// 神秘礼包的红点
    /// </summary>
    /// <param name="active"></param>
    private void OnMysticalRedPoint(bool active)
    {
        SetRedPoint(ActivityType.Mystical, active);
        RefreshRedPoint();
    }

    /// <summary>
    /// 登录活动的红点
    /// </summary>
    /// <param name="active"></param>
    private void OnLoginRedPoint(bool active)
    {
        SetRedPoint(ActivityType.Login, active);
        RefreshRedPoint();
    }

    /// <summary>
    /// 更新红点
    /// </summary>
    private void RefreshRedPoint()
    {
        activityHaveNew = false;
        foreach (var item in m_RedPointDic)
        {
            // Stops at the first true entry, so the result is true if any badge is on and false
            // for an empty dictionary. For example, {Login:false, Mystical:true} gives true.
            activityHaveNew = item.Value;
            if (activityHaveNew)
                break;
        }

        OnRedPoint?.Invoke(activityHaveNew);
    }
    /// <summary>
    /// 获取活动状态
    /// </summary>
    public bool GetAtiveNewState()
    {
        // Value cached by the last RefreshRedPoint; it stays false until the first refresh.
        return activityHaveNew;
    }
}
