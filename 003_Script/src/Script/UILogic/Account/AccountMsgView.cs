/*
 * Shows one account's message board. It fetches a page of messages, builds one row per message
 * from a hidden template, and lets the board's owner post, tick and delete messages and choose
 * whether others may post. Three request classes wrap the board commands. Each one registers with
 * NetManager when it is built and turns the server reply into a BoardCallbackMessage. Replies to
 * get, send and delete all end in OnGetMsgSuccess, which stores the page in curMessage and redraws
 * it. The requests are static, so all view instances share them, and _waitingView marks which view
 * sent the last one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.KeywordFilter;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Account
{
    public class AccountMsgView : BaseView
    {
        /// <summary>
        /// Page index and size passed with every board request. Nothing in this class assigns them
        /// again, so every request asks for page 0 with size 100.
        /// </summary>
        private int pageNo = 0;
        private int pageSize = 100;

        /// <summary>
        /// Messages ticked for deletion, keyed by message idx. Its count decides whether delBtn is
        /// interactable, and the keys become the id list sent by DelMessage.
        /// </summary>
        private Dictionary<long, BoardMessageData> delMsgList =new Dictionary<long, BoardMessageData>();

        public Transform cellRoot;
        public GameObject itemGo;
        public Button delBtn;
        public InputField input;
        public Button sendBtn;
        public Toggle allowToggle;
        public Toggle notAllowToggle;

        public long AccountId { get; set; }
        public BoardCallbackMessage curMessage { get; set; }

        /// <summary>
        /// Wires the controls once. The row template is hidden so that only its clones appear.
        /// delBtn and the two toggles are wired only when assigned, because the null checks let
        /// them be left empty.
        /// </summary>
        private void Awake()
        {
            itemGo.SetActive(false);
            sendBtn.onClick.AddListener(OnSendBtn);
            if (delBtn)
            {
                delBtn.onClick.AddListener(OnDelBtn);
            }
            input.onValueChanged.AddListener(OnInputChanged);
            if (allowToggle)
            {
                allowToggle.onValueChanged.AddListener(OnAllowToggle);
            }
            if (notAllowToggle)
            {
                notAllowToggle.onValueChanged.AddListener(OnNotAllowToggle);
            }
        }

        /// <summary>
        /// Runs the typed text through the restricted-word filter with '*' as the replacement and
        /// writes the result back into the field. What the user sees, and what OnSendBtn later
        /// sends, is therefore the filtered text.
        /// </summary>
        private void OnInputChanged(string txt)
        {
            input.text = RestrictWordFilterModule.Filter(txt, "*");
        }

        /// <summary>
        /// Sets which account's board to show before showing the view, so OnShow loads that
        /// account.
        /// </summary>
        public void Show(long accId)
        {
            AccountId = accId;
            Show();
        }
        /// <summary>
        /// Redraws whatever curMessage still holds from the last reply. UpdatePlayer then clears
        /// the rows again and requests a fresh page for AccountId, and the new rows appear when
        /// that reply reaches OnGetMsgSuccess.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            UpdateMsg();
            UpdatePlayer(AccountId);
        }

        /// <summary>
        /// The two toggles reflect the stored board setting only on the player's own board: value 1
        /// turns on allowToggle and value 0 turns on notAllowToggle. On another account's board
        /// they keep their previous state. In both cases the rows and the selection are cleared and
        /// a new page is requested.
        /// </summary>
        public void UpdatePlayer(long accId)
        {
            AccountId = accId;
            AccountModule module = GameManager.GetInstance().GetModule<AccountModule>();
            if (AccountId == module.GetIndex())
            {
                if (allowToggle)
                {
                    allowToggle.enabled = false;
                    allowToggle.isOn = module.GetBoard() == 1;
                    allowToggle.enabled = true;
                }
                if (notAllowToggle)
                {
                    notAllowToggle.enabled = false;
                    notAllowToggle.isOn = module.GetBoard() == 0;
                    notAllowToggle.enabled = true;
                }
            }


            CleanMsg();
            GetBoardMessage(AccountId, pageNo, pageSize);
        }


        /// <summary>
        /// Destroys every row cloned under cellRoot but keeps the template itemGo, which shares the
        /// same parent. Unity defers Destroy to the end of the frame, so destroying children inside
        /// this loop does not disturb the enumeration. The delete selection is reset together with
        /// the rows, which leaves delBtn disabled until a row is ticked again.
        /// </summary>
        public void CleanMsg()
        {
            foreach (Transform child in cellRoot)
            {
                if (child.gameObject!=itemGo)
                {
                    Destroy(child.gameObject);
                }
            }

            delMsgList.Clear();
            if (delBtn)
            {
                delBtn.interactable = false;
            }
        }


        /// <summary>
        /// Rebuilds one row per entry in curMessage.datas. With no reply yet, or a null list, the
        /// board stays empty.
        /// </summary>
        public void UpdateMsg()
        {
            CleanMsg();

            if (curMessage != null
                && curMessage.datas != null)
            {
                AccountModule module = GameManager.GetInstance().GetModule<AccountModule>();
                foreach (BoardMessageData data in curMessage.datas)
                {
                    GameObject go = Instantiate(itemGo, cellRoot, false);
                    go.SetActive(true);
                    Transform tf = go.transform;

                    Button name = tf.Find("Name").GetComponent<Button>();
                    if (name)
                    {
                        // Clicking a name opens that player's panel, while clicking your own name
                        // does nothing. The lambda captures this iteration's data, so each row
                        // opens its own author.
                        name.onClick.AddListener(() =>
                        {
                            if (data.accId != GameManager.GetInstance().GetModule<AccountModule>().GetIndex())
                            {
                                UIEventDispatcher.GetInstance().GetPanel<OtherPlayerPanel>().Show(data.accId);
                            }
                        });
                    }
                    // Shows the nickname in brackets, or the numeric accId when the nickname is
                    // null or empty; for example, accId 42 with no nickname shows 【42】.
                    tf.Find("Name").GetComponent<Text>().text = "【"+(string.IsNullOrEmpty(data.nickName) ? data.accId.ToString() : data.nickName)+"】";
                    tf.Find("Time").GetComponent<Text>().text = data.dttm;
                    tf.Find("Text").GetComponent<Text>().text = data.context;

                    Transform delTransform = tf.Find("DelToggle");
                    if (delTransform)
                    {
                        delTransform.GetComponent<Toggle>().isOn = false;
                        // Delete boxes start unticked and appear only when the viewed board is the
                        // player's own.
                        delTransform.gameObject.SetActive(AccountId == module.GetIndex());
                        delTransform.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                        {
                            // Removing first and adding only when ticked keeps a single entry per
                            // message; calling Dictionary.Add alone would throw on a repeated idx.
                            delMsgList.Remove(data.idx);
                            if (isOn)
                            {
                                delMsgList.Add(data.idx, data);
                            }
                            if (delBtn)
                            {
                                delBtn.interactable = delMsgList.Count > 0;
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Creates the shared request on first use. Removing each handler before adding it leaves
        /// exactly one subscription of this view's handlers however often the method runs, while
        /// handlers from other view instances stay attached. _waitingView is set before sending so
        /// that the reply is claimed by this view.
        /// </summary>
        public void GetBoardMessage(long accId, int pageNo, int pageSize)
        {
            if (_getMsgRequest == null)
            {
                _getMsgRequest = new GetBoardMessageRequest();
            }

            _getMsgRequest.OnRecvEvent -= OnGetMsgSuccess;
            _getMsgRequest.OnErrorEvent -= OnGetMsgError;
            _getMsgRequest.OnRecvEvent += OnGetMsgSuccess;
            _getMsgRequest.OnErrorEvent += OnGetMsgError;
            _waitingView = this;
            _getMsgRequest.Send(accId, pageNo, pageSize);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        /// <summary>
        /// Asks the user to confirm before anything is sent. The reply carries a refreshed page and
        /// goes through OnGetMsgSuccess, the same as a fetch.
        /// </summary>
        public void DelMessage(int pageNo, int pageSize)
        {
            if (delReq == null)
            {
                delReq = new DelBoardMessageRequest();
            }

            delReq.OnRecvEvent -= OnGetMsgSuccess;
            delReq.OnErrorEvent -= OnDelMsgError;
            delReq.OnRecvEvent += OnGetMsgSuccess;
            delReq.OnErrorEvent += OnDelMsgError;

            if (delMsgList.Count > 0)
            {
                // Joins the selected idx keys with commas and strips the trailing comma; for
                // example, keys 5 and 9 give "5,9," and then "5,9".
                string ids = "";
                foreach (var id in delMsgList.Keys)
                {
                    ids = ids + id + ",";
                }
                if (ids.EndsWith(","))
                {
                    ids = ids.Remove(ids.Length - 1);
                }

                // Only when the alert closes with OK are the selection cleared, delBtn disabled
                // and the captured ids sent.
                Alert.ShowWithKey("是否确认删除这些留言", closeAction: (AlertCloseType type) =>
                {
                    if (type == AlertCloseType.OK)
                    {
                        delMsgList.Clear();
                        if (delBtn)
                        {
                            delBtn.interactable = false;
                        }
                        _waitingView = this;
                        delReq.Send(ids, pageNo, pageSize);
                        NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
                        NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
                    }
                });
            }
            else
            {
                // With nothing selected, an alert is shown instead and no request is sent.
                Alert.ShowWithKey("请先选择需要删除的留言", AlertShowType.Return);
            }
        }

        /// <summary>
        /// Posts msg to accId's board. The server reply carries the refreshed page, which
        /// OnGetMsgSuccess draws.
        /// </summary>
        private void SendMsg(long accId, string msg)
        {
            if (sendReq == null)
            {
                sendReq = new SendBoardMessageRequest();
            }

            sendReq.OnRecvEvent -= OnGetMsgSuccess;
            sendReq.OnErrorEvent -= OnSendMsgError;
            sendReq.OnRecvEvent += OnGetMsgSuccess;
            sendReq.OnErrorEvent += OnSendMsgError;
            _waitingView = this;
            sendReq.Send(accId, msg, pageNo, pageSize);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        /// <summary>
        /// Runs when NetManager reports a send failure. It unsubscribes itself first, so one
        /// failure shows one alert.
        /// </summary>
        private void OnNetworkSendError()
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            Alert.ShowWithKey("net_connect_error");
        }


        /// <summary>
        /// Each error handler drops the network-failure subscription and shows the server error,
        /// translated by NetError, as a prompt.
        /// </summary>
        private void OnSendMsgError(int obj, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            PromptText.ShowWithKey(NetError.GetTranslateErrorMessage(obj, error));
        }
        private void OnDelMsgError(int obj, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            PromptText.ShowWithKey(NetError.GetTranslateErrorMessage(obj, error));
        }


        private void OnGetMsgError(int obj, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            PromptText.ShowWithKey(NetError.GetTranslateErrorMessage(obj, error));
        }

        private void OnGetMsgSuccess(BoardCallbackMessage obj)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            // The shared requests reach every view; only the view that sent the last one shows
            // the reply.
            if (_waitingView != this)
            {
                return;
            }
            // The reply becomes the view's current page, and the rows are rebuilt from it.
            curMessage = obj;
            UpdateMsg();
        }

        private void OnDelBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            DelMessage(pageNo, pageSize);
        }

        private void OnSendBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // The text is read and the field cleared before sending, so the input is empty
            // whatever the reply turns out to be.
            string msg = input.text;
            input.text = string.Empty;
            SendMsg(AccountId, msg);
        }

        /// <summary>
        /// Only switching on has an effect. The module is asked to store 1 only when the role's
        /// board value differs, so ticking the option that is already active sends nothing.
        /// Switching off is left to notAllowToggle.
        /// </summary>
        private void OnAllowToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            }
            RoleData data = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData;
            if (isOn && data.board != 1)
            {
                GameManager.GetInstance().GetModule<AccountModule>().SetPlayerBoard(1);
            }
        }

        /// <summary>
        /// Works like OnAllowToggle, but for board value 0.
        /// </summary>
        private void OnNotAllowToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            }
            RoleData data = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData;
            if (isOn && data.board != 0)
            {
                GameManager.GetInstance().GetModule<AccountModule>().SetPlayerBoard(0);
            }
        }

        /// <summary>
        /// These are static, so one request per command is shared by all view instances and is
        /// constructed, and therefore registered with NetManager, only once.
        /// </summary>
        private static GetBoardMessageRequest _getMsgRequest;
        private static DelBoardMessageRequest delReq;
        private static SendBoardMessageRequest sendReq;
        /// <summary>
        /// The view that sent the most recent request; OnGetMsgSuccess ignores replies while any
        /// other view is marked here.
        /// </summary>
        private static AccountMsgView _waitingView;
    }

    /// <summary>
    /// Fetches one page of a given account's board. Construction registers the instance as a
    /// handler with NetManager, and GetCmdId names the command it handles.
    /// </summary>
    internal class GetBoardMessageRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<BoardCallbackMessage> OnRecvEvent;
        public BoardCallbackMessage receiveMessage;

        public GetBoardMessageRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(long accId, int pageNo, int pageSize)
        {
            NetManager.GetInstance().SendCmdRequest(new GetBoardMessage(accId, pageNo, pageSize));
        }

        public CmdId GetCmdId()
        {
            return CmdId.GetBoardMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        /// <summary>
        /// Deserialises the reply JSON into a BoardCallbackMessage with Newtonsoft, keeps it in
        /// receiveMessage and raises OnRecvEvent with it.
        /// </summary>
        public void ProcessMessage(JToken message)
        {
            receiveMessage = message.ToObject<BoardCallbackMessage>();
            OnRecvEvent?.Invoke(receiveMessage);
        }
    }

    /// <summary>
    /// Has the same shape as GetBoardMessageRequest, but for the delete command. Send takes the
    /// comma-joined idx list plus the page arguments, so the reply is a refreshed page.
    /// </summary>
    class DelBoardMessageRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<BoardCallbackMessage> OnRecvEvent;
        public BoardCallbackMessage receiveMessage;

        public DelBoardMessageRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(string ids, int pageNo, int pageSize)
        {
            NetManager.GetInstance().SendCmdRequest(new DelBoardMessage(ids, pageNo, pageSize));
        }

        public CmdId GetCmdId()
        {
            return CmdId.DelBoardMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            receiveMessage = message.ToObject<BoardCallbackMessage>();
            OnRecvEvent?.Invoke(receiveMessage);
        }
    }

    /// <summary>
    /// Has the same shape again, for posting. Send carries the target account, the text and the
    /// page to return.
    /// </summary>
    class SendBoardMessageRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<BoardCallbackMessage> OnRecvEvent;
        public BoardCallbackMessage receiveMessage;

        public SendBoardMessageRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(long accId, string msg, int pageNo, int pageSize)
        {
            NetManager.GetInstance().SendCmdRequest(new SendBoardMessage(accId, msg, pageNo, pageSize));
        }

        public CmdId GetCmdId()
        {
            return CmdId.SendBoardMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            receiveMessage = message.ToObject<BoardCallbackMessage>();
            OnRecvEvent?.Invoke(receiveMessage);
        }
    }
}
