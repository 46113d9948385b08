/*
 * Sends praise requests by game id and matches replies to them in first-in, first-out order.
 * OnPraise queues a PraiseEvent, whose constructor sends the request at once, and each success or
 * error reply for CmdId.Praise dequeues the oldest entry and calls its callback. Replies are
 * therefore assumed to arrive in the order the requests were sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Net;
using UnityEngine;

public class Praise:INetCallbackHandler
{        
    private static Praise instance;
    private static Queue<PraiseEvent> praiseEvents;

    private Praise()
    {
    }

    public static Praise GetInstance()
    {
        // The first call creates the queue and registers the instance with NetManager; later calls
        // return the same instance.
        if (instance==null)
        {
            instance = new Praise();
            praiseEvents = new Queue<PraiseEvent>();
            NetManager.GetInstance().RegisterHandler(instance);
        }
        return instance;
    }

    /// <summary>
    /// 点赞
    /// </summary>
    /// <param name="prasie"></param>
    public void OnPraise(string id,Action<PraiseInfo> prasie=null,Action<int,string> fail=null)
    {
        praiseEvents.Enqueue(new PraiseEvent(id,prasie, fail));
    }
    public CmdId GetCmdId()
    {
        return CmdId.Praise;
    }
    public bool ProcessError(int code, string errorMessage)
    {
        // 当错误返回
        var praiseEvent = praiseEvents.Dequeue();
        praiseEvent.failAction?.Invoke(code,errorMessage);
        return true;
        
    }

    public void ProcessMessage(JToken message)
    {
        // 当返回成功时
        if (praiseEvents.Count == 0)
        {
            return;
        }
        var praiseEvent = praiseEvents.Dequeue();
        // Parse failures and exceptions, including ones thrown by praiseAction itself, reach
        // failAction with code -1.
        try
        {
            PraiseInfo info = message.ToObject<PraiseInfo>();
            if (info == null)
            {
                // 解析失败
                praiseEvent?.failAction?.Invoke(-1, LocalizationManager.GetTranslation("parse_data_failure"));
                return;
            }

            praiseEvent?.praiseAction?.Invoke(info);
        }
        catch (Exception e)
        {
            praiseEvent?.failAction?.Invoke(-1, e.ToString());
        }
  
    }

    private class PraiseEvent
    {
        public Action<PraiseInfo> praiseAction;
        public Action<int, string> failAction;
        private string id;

        public PraiseEvent(string id,Action<PraiseInfo> prasie=null,Action<int, string> fail=null)
        {
            failAction = fail;
            praiseAction = prasie;
            this.id = id;
            // Creating an event sends its request immediately.
            NetManager.GetInstance().SendCmdRequest(new PraiseMessage(){gameId = id});
        }
    }
}

/// <summary>
/// Fields are filled by name from the reply JSON.
/// </summary>
[Serializable]
public class PraiseInfo
{
    public int down;
    public int voting;
    public int up;
}
