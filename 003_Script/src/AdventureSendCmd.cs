/*
 * Sends one AdventureData request carrying a level id, rare and common item counts and a schedule
 * value. The parsed reply goes to a success callback, or a localized error string goes to a
 * failure callback. The constructor registers the instance with NetManager before sending, and
 * both reply paths unregister it.
 */
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Net;
using System;
using I2.Loc;
using UnityEngine;

public class AdventureSendCmd : INetCallbackHandler
{
    System.Action<string> m_Fail;
    System.Action<AdventureLevelCallbackMessage> m_Success;
    public AdventureSendCmd(int _gameLevelId, int _rareNum, int _commonNum, int _schedule,
        System.Action<string> fail, System.Action<AdventureLevelCallbackMessage> success)
    {
        // Registration comes before sending so the reply is routed to this handler; GetCmdId tells
        // NetManager which command it answers.
        NetManager.GetInstance().RegisterHandler(this);
        m_Fail = fail;
        m_Success = success;
        AdventureDataMessage msg = new AdventureDataMessage();
        msg.gameLevelId = _gameLevelId;
        msg.rareNum = _rareNum;
        msg.commonNum = _commonNum;
        msg.schedule = _schedule;
        NetManager.GetInstance().SendCmdRequest(msg);
    }
    void Fail(string error)
    {
        m_Fail?.Invoke(error);
    }
    public CmdId GetCmdId()
    {
        return CmdId.AdventureData;
    }

    public bool ProcessError(int code, string errorMessage)
    {
        // Any server error code is reported with the same parse-failure text; the code and message
        // are not passed on.
        Fail(LocalizationManager.GetTranslation("parse_data_failure"));
        RemoveRegister();
        return false;
    }

    public void ProcessMessage(JToken message)
    {
        // Unregistering first removes the handler even if the conversion below throws.
        RemoveRegister();
        AdventureLevelCallbackMessage adventureLevelMessage = message.ToObject<AdventureLevelCallbackMessage>();
        if (adventureLevelMessage == null)
        {
            Fail(LocalizationManager.GetTranslation("parse_data_failure"));
            return;
        }
        m_Success?.Invoke(adventureLevelMessage);
    }

    public void RemoveRegister()
    {
        // Removal is keyed by command id rather than by this instance.
        NetManager.GetInstance().RemoveHandler(CmdId.AdventureData);
    }
}
