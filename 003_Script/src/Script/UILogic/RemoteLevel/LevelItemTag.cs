/*
 * A panel for viewing and editing the tags of one remote level. Show stores the list row and its
 * level info, makes the panel visible, and requests both the hot tags and this level's current
 * tags. Four NetResponseHandlers, created in Awake, feed the replies into three grids. The
 * recommended grid shows up to 9 tags; clicking one copies its text into the input. The server
 * grid shows up to 9 tags, each with add or remove buttons. The player's own grid shows up to 3
 * tags. TagTextList keeps the player's tags locally and is updated at once on add and remove.
 * Server replies overwrite m_Info.sortLabels, and OnClose pushes that back into the row.
 */
using System.Collections.Generic;
using Script.Config;
using Script.Manager.Net;
using Script.Net;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace Script.UILogic.RemoteLevel
{
    public class LevelItemTag : MonoBehaviour
    {
        public Button CloseBtn;
        public LevelTagItem RecommendTagItem;
        public Transform RecommendTagGrid;
        public LevelTagItem SeverTagItem;
        public Transform SeverTagGrid;
        public LevelTagItem MyTagItem;
        public Transform MyTagGrid;
        public InputField InputField;
        public Button MyTagAddBtn;
        /// <summary>
        /// These dictionaries act as pools keyed by grid slot index. Each slot's item is
        /// instantiated once and then hidden and re-shown on every redraw, so its click handlers
        /// are subscribed only at creation.
        /// </summary>
        private Dictionary<int, LevelTagItem> m_RecommendTagItemDic = new Dictionary<int, LevelTagItem>();
        private Dictionary<int, LevelTagItem> m_MyTagItemDic = new Dictionary<int, LevelTagItem>();
        private Dictionary<int, LevelTagItem> m_SeverTagItemDic = new Dictionary<int, LevelTagItem>();

        /// <summary>
        /// Set in Show from the row. Its id goes into every tag request, so Show must run before
        /// any request is sent. Add and remove replies overwrite its sortLabels.
        /// </summary>
        private Manager.Level.RemoteLevelInfo m_Info;
        /// <summary>
        /// The row that opened the panel. OnClose and the hot-tag reply call SetData on it with
        /// m_Info, so the row shows the updated labels.
        /// </summary>
        private RemoteLevelListItemBase m_ItemInfo;

        #region 接口监听

        /// <summary>
        /// Each handler is bound to one command id in Awake. Only the hot-tag handler has an error
        /// subscription in this class.
        /// </summary>
        private NetResponseHandler<RemoteLevelTagCallbackMessage> m_RemoteLevelTagResponse;
        private NetResponseHandler<OperateTagCallbackMessage> m_AddTagResponse;
        private NetResponseHandler<OperateTagCallbackMessage> m_RemoveTagResponse;
        private NetResponseHandler<OperateTagCallbackMessage> m_GetTagResponse;

        #endregion

        public Button TipsBtn;
        public Button TipsBgBtn;
        public GameObject TipsObj;

        private void Awake()
        {
            // The null checks mean each handler is built once for the life of this component.
            // AddListener runs only after all four exist.
            CloseBtn.onClick.AddListener(OnClose);
            MyTagAddBtn.onClick.AddListener(OnMyTagAdd);
            TipsBtn.onClick.AddListener(OnTips);
            TipsBgBtn.onClick.AddListener(OnTipsBg);
            /*******************Net CallBack*****************/
            if (m_RemoteLevelTagResponse == null)
            {
                m_RemoteLevelTagResponse = new NetResponseHandler<RemoteLevelTagCallbackMessage>(CmdId.RemoteLevelHotTag);
            }

            if (m_AddTagResponse == null)
            {
                m_AddTagResponse = new NetResponseHandler<OperateTagCallbackMessage>(CmdId.RemoteLevelTag);
            }

            if (m_RemoveTagResponse == null)
            {
                m_RemoveTagResponse = new NetResponseHandler<OperateTagCallbackMessage>(CmdId.DeleteLevelTag);
            }

            if (m_GetTagResponse == null)
            {
                m_GetTagResponse = new NetResponseHandler<OperateTagCallbackMessage>(CmdId.GetLevelTag);
            }
            /*******************Net CallBack*****************/
            AddListener();
        }

        private void OnTipsBg()
        {
            TipsObj.SetActive(false);
        }

        private void OnTips()
        {
            TipsObj.SetActive(true);
        }

        public void OnClose()
        {
            // Pushes m_Info, including any sortLabels replaced by add or remove replies, back into
            // the row before hiding. This relies on Show having set m_ItemInfo.
            m_ItemInfo.SetData(m_Info);
            Hide();
        }

        private void OnMyTagAdd()
        {
            // Only null or empty text is rejected here. Whitespace-only text goes on to
            // AddHotTagItem.
            if (!string.IsNullOrEmpty(InputField.text))
            {
                AddHotTagItem(InputField.text);
            }
            else
            {
                Debug.Log($"OnMyTagAdd : text is null");
            }
        }

        #region 标签增删、设置标签数组

        

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="text"></param>
        private void SendAddTagMessage(string text)
        {
            var message = new RemoteLevelTagMessage() {labelStr = text, gameLevelId = m_Info.id};
            NetManager.GetInstance().SendCmdRequest(message);
        }

        /// <summary>
        /// 移除标签
        /// </summary>
        /// <param name="text"></param>
        private void SendDeleteTagMessage(string text)
        {
            var message = new DeleteLevelTagMessage() {labelStr = text, gameLevelId = m_Info.id};
            NetManager.GetInstance().SendCmdRequest(message);
        }

        /// <summary>
        /// 获取当前tag
        /// </summary>
        private void GetCurrentTagMessage()
        {
            var message = new GetTagMessage() {gameLevelId = m_Info.id};
            NetManager.GetInstance().SendCmdRequest(message);
        }

        #endregion
        #region 调用接口
        public void Show(RemoteLevelListItemBase itemInfo)
        {
            // The order matters. TagTextList is cleared before the current-tag request, so
            // GetTagSuccess refills it from the server instead of appending to the previous
            // level's tags.
            InputField.text = "";
            m_ItemInfo = itemInfo;
            m_Info = itemInfo.GetRemoteLevelInfo();
            gameObject.SetActive(true);
            SendHotTagMessage();
            TagTextList.Clear();
            GetCurrentTagMessage();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        #endregion
        #region 初始化、监听、销毁

        
        private void AddListener()
        {
            // Add, remove and get replies have no error subscription here. Only hot-tag errors
            // produce a prompt.
            m_RemoteLevelTagResponse.OnSuccessEvent += OnRemoteLevelTagCallback;
            m_RemoteLevelTagResponse.OnErrorEvent += OnRemoteLevelTagError;

            m_AddTagResponse.OnSuccessEvent += AddTagSuccess;
            m_RemoveTagResponse.OnSuccessEvent += RemoveTagSuccess;
            m_GetTagResponse.OnSuccessEvent += GetTagSuccess;
        }

        /// <summary>
        /// 添加成功 更新sever标签
        /// </summary>
        /// <param name="message"></param>
        private void AddTagSuccess(OperateTagCallbackMessage message)
        {
            // The reply carries the level's full label string after the change. It is stored so
            // OnClose can hand it to the row, and the server grid is redrawn from it.
            m_Info.sortLabels = message.labelStr;
            SetSeverTag(message.labelStr);
        }

        /// <summary>
        /// 移除成功 更新sever标签
        /// </summary>
        /// <param name="message"></param>
        private void RemoveTagSuccess(OperateTagCallbackMessage message)
        {
            m_Info.sortLabels = message.labelStr;
            SetSeverTag(message.labelStr);
        }

        private void GetTagSuccess(OperateTagCallbackMessage message)
        {
            // TagTextList is filled before SetSeverTag runs, so server tags the player already
            // owns get button type 2. SetMyTag parses the same myLabelStr again for display.
            foreach (var item in UtilString.GetMyTagTexts(message.myLabelStr))
            {
                TagTextList.Add(item);
            }
            SetMyTag(message.myLabelStr);
            SetSeverTag(message.labelStr);
        }

        private void OnRemoteLevelTagError(int arg1, string error)
        {
            // The error code and server text are translated into a prompt key before display.
            UILogic.Common.PromptText.ShowWithKey(NetError.GetTranslateErrorMessage(arg1,error));
        }

        private void RemoveListener()
        {
            m_RemoteLevelTagResponse.OnSuccessEvent -= OnRemoteLevelTagCallback;
            m_RemoteLevelTagResponse.OnErrorEvent -= OnRemoteLevelTagError;

            m_AddTagResponse.OnSuccessEvent -= AddTagSuccess;
            m_RemoveTagResponse.OnSuccessEvent -= RemoveTagSuccess;
            m_GetTagResponse.OnSuccessEvent -= GetTagSuccess;
        }

        #endregion

        /// <summary>
        /// 发送获取推荐标签的消息
        /// </summary>
        private void SendHotTagMessage()
        {
            var message = new GetHotTagMessage();
            NetManager.GetInstance().SendCmdRequest(message);
        }

        private void OnRemoteLevelTagCallback(RemoteLevelTagCallbackMessage data)
        {
            // m_ItemInfo is null if a hot-tag reply arrives before the first Show.
            if(m_ItemInfo == null || data == null)
            {
                return;
            }
            m_ItemInfo.SetData(m_Info);
            SetRecommendTag(data.labelStr);
        }

        #region 设置显示标签

        /// <summary>
        /// 设置sever标签显示
        /// labelStr = "道路交通,框架,战斗,怪物,建筑,方块"; 
        /// </summary>
        private void SetSeverTag(string text)
        {
            // Hiding the template and every pooled item first keeps slots beyond the new count
            // hidden. For example, with 6 tags shown before and 4 now, slots 4 and 5 stay hidden.
            SeverTagItem.Hide();
            foreach (var item in m_SeverTagItemDic)
            {
                item.Value.Hide();
            }
            var textArray = UtilString.GetHotTagTexts(text);
            // Caps the display at 9. A string that splits into 12 tags shows only the first 9.
            var length = textArray.Length >= 9 ? 9 : textArray.Length;
            for (var i = 0; i < length; i++)
            {
                LevelTagItem tagItem = null;
                // TryGetValue leaves tagItem null for a new index. A fresh copy is then parented
                // to the grid with worldPositionStays false, so it follows the grid's layout.
                m_SeverTagItemDic.TryGetValue(i, out tagItem);
                if (tagItem == null)
                {
                    tagItem = Instantiate(SeverTagItem);
                    tagItem.transform.SetParent(SeverTagGrid, false);
                    m_SeverTagItemDic.Add(i, tagItem);
                    tagItem.OnSeverAddClick += OnSeverAdd;
                    tagItem.OnSeverRemoveClick += OnSeverRemove;
                }
                
                //本地如果有
                var buttonType = 1;
                // Button type 2 marks a server tag that is also in the player's list, 1 one that is
                // not.
                foreach (var item in TagTextList)
                {
                    if (textArray[i] == item)
                    {
                        buttonType = 2;
                    }
                }
                // The check compares exact text with ==, so tags differing only in case or spacing
                // count as different.
                tagItem.SetTag(LevelTagType.Three, textArray[i],buttonType);
                tagItem.Show();
            }
        }

        private void OnSeverAdd(string str)
        {
            AddHotTagItem(str);
        }

        private void OnSeverRemove(string str)
        {
            RemoveHotTagItem(str);
        }

        //设置推荐显示
        private void SetRecommendTag(string text)
        {
            // Uses the same pooling as SetSeverTag. Recommended items get button type 0, and their
            // click only fills the input.
            RecommendTagItem.Hide();
            foreach (var item in m_RecommendTagItemDic)
            {
                item.Value.Hide();
            }
            var textArray = UtilString.GetHotTagTexts(text);
            var length = textArray.Length >= 9 ? 9 : textArray.Length;
            for (var i = 0; i < length; i++)
            {
                LevelTagItem tagItem = null;
                m_RecommendTagItemDic.TryGetValue(i, out tagItem);
                if (tagItem == null)
                {
                    tagItem = Instantiate(RecommendTagItem);
                    tagItem.transform.SetParent(RecommendTagGrid, false);
                    m_RecommendTagItemDic.Add(i, tagItem);
                    tagItem.OnTagClick += OnMyTagClick;
                }
                
                tagItem.SetTag(LevelTagType.Three, textArray[i], 0);
                tagItem.Show();
            }
        }

        private void OnRemoveClick(string text)
        {
            RemoveHotTagItem(text);
        }

        private void OnMyTagClick(LevelTagType type, string text)
        {
            // Clicking a recommended tag only copies its text. The player still has to press the
            // add button to send it.
            InputField.text = text;

        }

        private bool IsSeverListHas(string text)
        {
            foreach (var item in m_SeverTagItemDic)
            {
                if (item.Value.Text.text == text)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="text"></param>
        private void AddHotTagItem(string text)
        {
            // The limit is checked against the local list. With 3 tags already held, a prompt is
            // shown and no request is sent.
            if (TagTextList.Count >= 3)
            {
                Common.PromptText.ShowWithKey("您最多添加三个标签");
                return;
            }

            // The add request is sent before the restricted-word check, so only the local list and
            // grid depend on that check.
            InputField.text = "";
            //发送协议只要输入文字即可完成增加，end
            SendAddTagMessage(text);

            if (!Module.KeywordFilter.RestrictWordFilterModule.ContainsRestrictedWord(text))
            {
                // Empty text and duplicates are not added to the local list, though the request
                // for them has already been sent.
                if (!string.IsNullOrEmpty(text) && !TagTextList.Contains(text))
                {
                    TagTextList.Add(text);
                }
                //如果到了4个就去掉最前面的显示4个
                if (TagTextList.Count >= 4)
                {
                    TagTextList.RemoveAt(0);
                }
                // The own-tag grid is redrawn from the local list at once, without waiting for a
                // reply.
                SetMyTagByList(TagTextList);
            }
            
        }

        /// <summary>
        /// 用户自定义标签，移除
        /// </summary>
        /// <param name="text"></param>
        private void RemoveHotTagItem(string text)
        {
            //移除列表
            TagTextList.Remove(text);

            //遍历
            foreach (var pair in m_MyTagItemDic)
            {
                // The break is needed because the dictionary is modified inside the foreach, and
                // continuing the loop would throw.
                if (pair.Value.Text.text == text)
                {
                    var itemObj = pair.Value.gameObject;
                    m_MyTagItemDic.Remove(pair.Key);
                    // This removal leaves a gap in the slot keys. With keys 0, 1 and 2 and key 1
                    // removed, SetMyTagByList with 2 tags reuses slot 0, creates a new item for
                    // slot 1, and leaves slot 2 hidden.
                    Destroy(itemObj);
                    break;
                }
            }
            //刷新，或显示最后几个
            SetMyTagByList(TagTextList);

            //发送删除
            SendDeleteTagMessage(text);
        }

        /// <summary>
        /// 设置user标签显示
        /// </summary>
        private void SetMyTag(string text)
        {
            // Draws the own-tag grid from the server's myLabelStr, capped at 3 tags, reusing the
            // slot pool.
            MyTagItem.Hide();
            foreach (var item in m_MyTagItemDic)
            {
                item.Value.Hide();
            }
            var textArray = UtilString.GetMyTagTexts(text);
            var length = textArray.Length >= 3 ? 3 : textArray.Length;
            for (var i = 0; i < length; i++)
            {
                LevelTagItem tagItem = null;
                m_MyTagItemDic.TryGetValue(i, out tagItem);
                if (tagItem == null)
                {
                    tagItem = Instantiate(MyTagItem);
                    tagItem.transform.SetParent(MyTagGrid, false);
                    tagItem.OnRemoveClick += OnRemoveClick;
                    m_MyTagItemDic.Add(i, tagItem);
                }
                tagItem.SetTag(LevelTagType.Three, textArray[i], 0);
                tagItem.Show();
            }
        }

        /// <summary>
        /// Same drawing as SetMyTag, but from the local list. Add and remove use it before any
        /// reply arrives.
        /// </summary>
        private void SetMyTagByList(List<string> tagTexts)
        {
            MyTagItem.Hide();
            foreach (var item in m_MyTagItemDic)
            {
                item.Value.Hide();
            }
            var length = tagTexts.Count >= 3 ? 3 : tagTexts.Count;
            for (var i = 0; i < length; i++)
            {
                LevelTagItem tagItem = null;
                m_MyTagItemDic.TryGetValue(i, out tagItem);
                if (tagItem == null)
                {
                    tagItem = Instantiate(MyTagItem);
                    tagItem.transform.SetParent(MyTagGrid, false);
                    tagItem.OnRemoveClick += OnRemoveClick;
                    m_MyTagItemDic.Add(i, tagItem);
                }

                tagItem.SetTag(LevelTagType.Three, tagTexts[i], 0);
                tagItem.Show();
            }
        }

        #endregion

        /// <summary>
        /// The player's own tags for the current level. Show clears it, GetTagSuccess fills it, and
        /// add and remove change it. SetSeverTag reads it to choose button types, and AddHotTagItem
        /// reads it to enforce the limit.
        /// </summary>
        private List<string> TagTextList = new List<string>();
    }
}
