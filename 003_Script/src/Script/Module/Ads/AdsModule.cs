/*
 * Handles Ads responses from the network layer, starting when the module is initialized. On
 * success it looks up the ad config by the returned id and, if one is found, dispatches a reward
 * ShareEvent on the UI event center carrying the config's type and the returned points. An unknown
 * id is ignored. Errors show an alert whose message key comes from the error code.
 */
using UnityEngine;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Net;
using Script.UILogic.Component;
using UgcCore.EventCore;

namespace Script.Module.Ads
{
    public class AdsModule : GameModuleBase
    {
        private NetResponseHandler<AdsCallbackMessage> handler;
        
        protected override void OnInited()
        {
            base.OnInited();
            handler = new NetResponseHandler<AdsCallbackMessage>(CmdId.Ads);
            handler.OnErrorEvent += OnError;
            handler.OnSuccessEvent += OnSucess;
        }

        private void OnSucess(AdsCallbackMessage obj)
        {
            AdCofigItem config = DataConfigManager.GetInstance().GetAdsCofigData().GetData(obj.id);
            if (config !=null)
            {
                // int.Parse throws if config.type is not an integer string.
                GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(
                    new ShareEvent("ShareEvent.RewardEvent", 
                        new ShareEventData()
                        {
                            Type = int.Parse(config.type), 
                            ShareData =  new ShareData()
                            {
                                RewardAmount1 = obj.point
                            }
                        }));
            }
        }

        private void OnError(int code, string arg2)
        {
            Alert.ShowWithKey(NetError.GetErrorMessageKey(code, "system_exception"),
                AlertShowType.OK_Cancel);
        }
        
        public void Show()
        {
           
        }
    }
}
