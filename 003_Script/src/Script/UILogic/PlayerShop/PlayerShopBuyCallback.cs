using Script.Interfaces;
using System;
using Script.Manager.Net;
using Newtonsoft.Json.Linq;
namespace Script.UILogic.PlayerShop
{
    public class PlayerShopBuyCallback : INetCallbackHandler
    {
        public event Action<int> BuyErrorEvent;
        public event Action<int> BuySuccessfulEvent;

        public PlayerShopBuyCallback()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public CmdId GetCmdId()
        {
            return CmdId.PlayerShopBuy;
        }

        public bool ProcessError(int code, string errorMessage)
        {

#if UNITY_EDITOR
            UnityEngine.Debug.LogError($"CmdId.PlayerShopBuy.ProcessError : code = {code}, errorMessage = {errorMessage}");
#endif
            BuyErrorEvent?.Invoke(code);
            return false;
        }

        public void ProcessMessage(JToken message)
        {

#if UNITY_EDITOR
            UnityEngine.Debug.Log($"CmdId.PlayerShopBuy.ProcessMessage : {message}");
#endif
            var code = int.Parse(message["flat"].ToString());
            if (code > 0)
            {
                BuySuccessfulEvent?.Invoke(code);
            }
            else
            {
                BuyErrorEvent?.Invoke(code);
            }
        }
    }
}
