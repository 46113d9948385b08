/*
 * Shows a confirmation panel for deleting a level, sends the delete request and reports the
 * outcome. Two UI events open it: each sets isLocal and stores the level info, then fills the
 * title and id labels and shows the panel. The delete button sends a GET request with the id
 * label's text as gameId to one of two endpoints, chosen by isLocal. WebCallback then reads the
 * JSON reply, sets a localized result term and, on success, dispatches a success event carrying
 * the stored level info. OnShow resets the three sub-views, so each opening starts on the info
 * view.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module;
using Script.Net;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Script.UI.RemoteLevel
{
    /// <summary>
    /// 删除关卡面板
    /// </summary>
    public class DeleteRemoteLevelPanel : CommonPanel
    {
        public Text textTitle;
        public Text textId;
        public Button btnDelete;
        public Button btnCancel;
        public Button btnReturn;
        public UText textResultInfo;
        /// <summary>
        /// 正在删除界面
        /// </summary>
        public GameObject objDeleting;

        public GameObject objInfo;
        public GameObject objResult;

        /// <summary>
        /// Stored when a show event arrives and handed back in the success event that WebCallback
        /// dispatches.
        /// </summary>
        private RemoteLevelInfo remoteLevelInfo;
        /// <summary>
        /// Chooses both the endpoint in OnDeleteClick and the reply field and success event in
        /// WebCallback, and each show event overwrites it before the panel appears.
        /// </summary>
        private bool isLocal = false;

        protected override void OnInited()
        {
            base.OnInited();

            btnDelete.onClick.AddListener(OnDeleteClick);
            btnCancel.onClick.AddListener(OnCanceClick);
            btnReturn.onClick.AddListener((Hide));

            _uiEventCenter.AddEventListener(DeleteRemoteLevelEvent.ShowDeleteRemoteLevel, OnDeleteRemoteLevel);
            _uiEventCenter.AddEventListener(DeleteRemoteLevelEvent.ShowDeleteLocalRemoteLevel, OnDeleteLocalRemoteLevel);
        }

        private void OnDeleteLocalRemoteLevel(CoreEvent obj)
        {
            isLocal = true;

            DeleteRemoteLevelEvent evt = (DeleteRemoteLevelEvent) obj;

            remoteLevelInfo = evt.RemoteLevelInfo;
            OnDeleteRemoteLevel(evt.RemoteLevelInfo);
        }

        private void OnDeleteRemoteLevel(CoreEvent obj)
        {
            isLocal = false;

            DeleteRemoteLevelEvent evt = (DeleteRemoteLevelEvent) obj;

            remoteLevelInfo = evt.RemoteLevelInfo;
            OnDeleteRemoteLevel(evt.RemoteLevelInfo);
        }

        private void OnDeleteRemoteLevel(RemoteLevelInfo info)
        {
            textTitle.text = info.gameName;
            textId.text = info.id.ToString();

            Show();
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        public void OnDeleteClick()
        {
            // Switches to the waiting view; WebCallback later hides it and shows the result view
            // in every branch.
            objDeleting.SetActive(true);
            objInfo.SetActive(false);

            if (isLocal)
            {
                // The game id is read back from the label filled when the panel was shown, not
                // from remoteLevelInfo.
                NetManager.GetInstance().SendGetRequest("/game/delMyPlayed", new System.Collections.Generic.Dictionary<string, string>{{"gameId", textId.text}}, WebCallback);
            }
            else
            {
                NetManager.GetInstance().SendGetRequest("/game/disableGame",
                    new System.Collections.Generic.Dictionary<string, string> {{"gameId", textId.text}}, WebCallback);
            }
        }

        /// <summary>
        /// 删除请求回调
        /// </summary>
        /// <param name="request"></param>
        private void WebCallback(UnityWebRequest request)
        {
            // A transport failure skips JSON parsing and goes straight to the failure message.
            if (request.isNetworkError)
            {
                objResult.SetActive(true);
                objDeleting.SetActive(false);
                textResultInfo.SetTerm("common_delete_fail");
                return;
            }

            try
            {
                objResult.SetActive(true);
                objDeleting.SetActive(false);

                if (isLocal)
                {
                    JObject jResult =
                        JsonConvert.DeserializeObject(request.downloadHandler.text) as JObject;

                    // This endpoint reports status under errCode. A missing key makes the JObject
                    // indexer return null, so ToString throws and the catch below shows the
                    // failure term.
                    if (jResult == null || jResult["errCode"].ToString() != "0")
                    {
                        textResultInfo.SetTerm("common_delete_fail");
                    }
                    else
                    {
                        textResultInfo.SetTerm("common_delete_success");
                        _uiEventCenter.DispatchEvent(new DeleteRemoteLevelEvent(remoteLevelInfo,
                            DeleteRemoteLevelEvent.DeleteLocalRemoteLevelSuccess));
                    }
                }
                else
                {
                    JObject jResult =
                        JsonConvert.DeserializeObject(request.downloadHandler.text) as JObject;

                    // This endpoint reports status under error instead, and any value other than
                    // the string 0 counts as failure.
                    if (jResult == null || jResult["error"].ToString() != "0")
                    {
                        textResultInfo.SetTerm("common_delete_fail");
                    }
                    else
                    {
                        textResultInfo.SetTerm("common_delete_success");
                        _uiEventCenter.DispatchEvent(new DeleteRemoteLevelEvent(remoteLevelInfo,
                            DeleteRemoteLevelEvent.DeleteRemoteLevelSuccess));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Malformed JSON or a missing status key ends here, with the result view already
                // switched on above.
                textResultInfo.SetTerm("common_delete_fail");
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        public void OnCanceClick()
        {
            Hide();
        }
        
        public override int GetLayerIndex()
        {
            return 3;
        }

        public bool GetAtive()
        {
            return gameObject.activeSelf;
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Clears whatever views the previous delete left active, so a reopened panel starts on
            // the info view.
            objDeleting.SetActive(false);
            objResult.SetActive(false);
            objInfo.SetActive(true);
        }
    }
}
