/*
 * Drives a timed reward panel. Show asks the server for the reward state, and the reply either
 * enables the receive button or starts a countdown in seconds; when the countdown ends, the button
 * becomes available locally. Pressing receive sends a claim request only while the reward is
 * claimable. A successful claim restarts the countdown from the server's time and dispatches an
 * ActivityRewardEvent of type Mystical to the application. OnRedPoint reports each change in
 * claimability.
 */
using Script.Manager;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using EventDispatcher = UgcCore.EventCore.EventDispatcher;
using Script.Events;
using Script.Config.ConfigData;
using Script.Manager.Game;

public class MysticalRewardPanel : MonoBehaviour
{
    public Button ReceiveBtn;          
    public Button HaveReceiveBtn;
    public Text Time;
    
    private bool IsReceive = false;     //是否可以领取

    NetResponseHandler<MysticalActivityDataCallbackMessage> m_MysticalActivityDataResponse;         //神境奖励请求
    NetResponseHandler<MysticalActivityReceiveCallbackMessage> m_MysticalActivityReceiveResponse;   //领取神境奖励

    public System.Action<bool> OnRedPoint;
    /// <summary>
    /// Seconds left in the countdown; it drops by one each tick and can go below zero after the
    /// countdown ends.
    /// </summary>
    private int Second;
    /// <summary>
    /// Set while a countdown runs so that reaching zero switches the panel to claimable exactly
    /// once; cleared afterwards so later ticks do nothing.
    /// </summary>
    private bool IsInvokeTime=false;

    private void Awake()
    {
        AddListener();
    }

    private void Start()
    {
        // Ticks once a second for the object's lifetime; the method is found by its name string,
        // so renaming InvokeTimeOut stops the countdown.
        InvokeRepeating("InvokeTimeOut", 0f, 1);
        IsInvokeTime = false;
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    public void Show()
    {
        // Claiming stays blocked until the server reply arrives and sets the real state.
        IsReceive = false;
        gameObject.SetActive(true);
        NetManager.GetInstance().SendCmdRequest(new MysticalActivityDataMessage());    //神境
    }

    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 监听
    /// </summary>
    private void AddListener()
    {
        ReceiveBtn.onClick.AddListener(OnReceive);
        HaveReceiveBtn.onClick.AddListener(OnHaveReceive);
        //请求神境奖励回调
        if (m_MysticalActivityDataResponse == null)
        {
            // Each handler is created only once and routes replies for its command id to the
            // matching callback below.
            m_MysticalActivityDataResponse = new NetResponseHandler<MysticalActivityDataCallbackMessage>(CmdId.MysticalActivityData);
            m_MysticalActivityDataResponse.OnSuccessEvent += OnMysticalActivityDataCallback;
        }
        //领取奖励
        if (m_MysticalActivityReceiveResponse == null)
        {
            m_MysticalActivityReceiveResponse = new NetResponseHandler<MysticalActivityReceiveCallbackMessage>(CmdId.MysticalActivityReceive);
            m_MysticalActivityReceiveResponse.OnSuccessEvent += OnMysticalActivityReceiveCallback;
        }
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    private void RemoveListener()
    {
        ReceiveBtn.onClick.RemoveListener(OnReceive);
        HaveReceiveBtn.onClick.RemoveListener(OnHaveReceive);

        if (m_MysticalActivityDataResponse != null)
        {
            m_MysticalActivityDataResponse.OnSuccessEvent -= OnMysticalActivityDataCallback;
            NetManager.GetInstance().RemoveHandler(CmdId.MysticalActivityData);
        }

        if (m_MysticalActivityReceiveResponse != null)
        {
            m_MysticalActivityReceiveResponse.OnSuccessEvent -= OnMysticalActivityReceiveCallback;
            NetManager.GetInstance().RemoveHandler(CmdId.MysticalActivityReceive);
        }
    }

    /// <summary>
    /// 领取
    /// </summary>
    private void OnReceive()
    {
        // A press before the data reply arrives, or during a countdown, sends nothing.
        if (IsReceive)
        {
            NetManager.GetInstance().SendCmdRequest(new MysticalActivityReceiveMessage());     //神境
        }
    }

    /// <summary>
    /// 领取二倍奖励
    /// </summary>
    /// <param name="obj"></param>
    private void SendGetMessage(AlertCloseType obj)
    {
        if (obj == AlertCloseType.OK)
        {
            NetManager.GetInstance().SendCmdRequest(new MysticalActivityReceiveMessage());     //神境
        }
    }

    /// <summary>
    /// 已经领取
    /// </summary>
    public void OnHaveReceive()
    {
    }

    /// <summary>
    /// 神境奖励数据回复
    /// </summary>
    /// <param name="message"></param>
    void OnMysticalActivityDataCallback(MysticalActivityDataCallbackMessage message)
    {
        // flat true means the reward can be claimed now; false means time holds the seconds until
        // it can.
        IsReceive = message.flat;
        if (!message.flat)
        {
            Second = message.time;
            IsInvokeTime = true;
            Time.text = TimeUtil.GetTimeFormat(message.time);
            Time.gameObject.SetActive(true);
            ReceiveBtn.gameObject.SetActive(false);
            HaveReceiveBtn.gameObject.SetActive(false);
        }
        else
        {
            Second = 0;
            Time.gameObject.SetActive(false);
            ReceiveBtn.gameObject.SetActive(true);
            HaveReceiveBtn.gameObject.SetActive(false);
        }
        OnRedPoint?.Invoke(IsReceive);
    }

    /// <summary>
    /// 领取神境奖励回调
    /// </summary>
    /// <param name="message"></param>
    void OnMysticalActivityReceiveCallback(MysticalActivityReceiveCallbackMessage message)
    {
        // Only a successful claim changes state; otherwise the panel stays as it was.
        if (message.flat)
        {
            IsReceive = false;
            OnRedPoint?.Invoke(false);
            Time.gameObject.SetActive(true);
            ReceiveBtn.gameObject.SetActive(false);
            HaveReceiveBtn.gameObject.SetActive(false);
            Second = message.time;
            IsInvokeTime = true;
            Time.text =TimeUtil.GetTimeFormat(message.time);
            // Showing the reward is left to listeners of ActivityRewardEvent, which receive the
            // claim reply itself.
            ActivityRewardData data = new ActivityRewardData();
            data.Type = ActivityType.Mystical;
            data.Message = message;
            GameManager.GetInstance().GetApplication().DispatchEvent(new ActivityRewardEvent("ActivityRewardEvent.ShowEvent", data));
        }
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    private void InvokeTimeOut()
    {
        // Example: a reply with time 3 shows 2 and then 1 on the next two ticks. The third tick
        // reaches 0 and, because IsInvokeTime is set, switches to the receive button and reports
        // true to OnRedPoint.
        Second -= 1;
        if (Second>0)
        {
            IsInvokeTime = true;
            Time.text = TimeUtil.GetTimeFormat(Second);
            Time.gameObject.SetActive(true);
            ReceiveBtn.gameObject.SetActive(false);
            HaveReceiveBtn.gameObject.SetActive(false);
        }
        else
        {
            if (IsInvokeTime)
            {
                IsReceive = true;
                Time.gameObject.SetActive(false);
                ReceiveBtn.gameObject.SetActive(true);
                HaveReceiveBtn.gameObject.SetActive(false);
                OnRedPoint?.Invoke(IsReceive);
                IsInvokeTime = false;
            }
        }
    }
}
