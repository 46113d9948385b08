/*
 * List row for a remote level. SetData hides the row for any nonzero status and otherwise redraws
 * the name, vote icons, vote count, difficulty, thumbnail and tags. The thumbnail comes from the
 * image cache by level id, with a fallback download of imageLarge_1 that is saved to the cache
 * when it completes. Tag objects are pooled by position and laid out again on each redraw, with
 * visibility set by a running width budget and by rules for custom tags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Currency;
using Script.Module.Resource;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

namespace Script.UILogic.RemoteLevel
{
    public class RemoteLevelListItemBase : MonoBehaviour,IRemoteLevelListItem
    {
        public Text LevelName;
        public Image Thumb;
        private Downloader _downloader;

        public LevelDifficultyItem LevelDifficultyItem;
        public LevelTagItem LevelTagItem;
        public Transform TagGrid;

        public Image PraiseIcon1;
        public Image PraiseIcon2;
        public Text PraiseNum;

        /// <summary>
        /// Tag instances keyed by their position in the layout. They are reused across redraws and
        /// are only ever added, never removed.
        /// </summary>
        private Dictionary<int,LevelTagItem> m_LevelTagItemDict = new Dictionary<int, LevelTagItem>();

        private int m_TagItemIndex;
        protected float m_TagItemMinWidth;
        protected float m_TagItemMaxWidth;
        /// <summary>
        /// Added to the running tag width in every comparison. This class never assigns it.
        /// </summary>
        protected float m_CustomMinWidth;

        private int m_LevelItemType = -1;

        public int LevelItemType
        {
            get => m_LevelItemType;
            set => m_LevelItemType = value;
        }

        protected RemoteLevelInfo _info;
        public RemoteLevelInfo GetRemoteLevelInfo()
        {
            return _info;
        }

        protected virtual void Start()
        {
            Init();
        }

        protected virtual void Init()
        {

        }

        public string GetId()
        {
            if (_info != null)
                return _info.id.ToString();
            return "";
        }

        /// <summary>
        /// Any nonzero status hides the row and skips the redraw, leaving the earlier view content
        /// in place.
        /// </summary>
        public void SetData(RemoteLevelInfo info)
        {
            _info = info;
            if (_info.status != 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            UpdateView();
        }

        public RemoteLevelInfo GetData()
        {
            return _info;
        }

        public void ForceUpdateView()
        {
            UpdateView();
        }

        /// <summary>
        /// Requires SetData to have set _info. Every widget except Thumb, TagGrid and the tag
        /// template is optional.
        /// </summary>
        protected virtual void UpdateView()
        {
            UpdateThumbImage();
            if (LevelName)
            {
                LevelName.text = _info.gameName;
            }

            if (PraiseIcon1)
            {
                PraiseIcon1.gameObject.SetActive(_info.voting == 0);
            }

            if (PraiseIcon2)
            {
                PraiseIcon2.gameObject.SetActive(_info.voting == 1);                
            }
            if (PraiseNum)
            {
                PraiseNum.text = _info.up.ToString();
            }

            if (LevelDifficultyItem)
            {
                LevelDifficultyItem.SetDifficulty(_info.difficulty);
            }

            SetTags();
        }

        /// <summary>
        /// The width limit is TagGrid's sizeDelta.x only when the grid carries a FlowLayoutGroup.
        /// Otherwise it stays 0, so any tag with a positive minimum width exceeds it. Every pooled
        /// tag is hidden first, so leftovers from a longer earlier list do not remain.
        /// </summary>
        private void SetTags()
        {
            m_TagItemIndex = 0;
            m_TagItemMinWidth = 0;
            m_TagItemMaxWidth = 0;
            if (TagGrid.GetComponent<UnityEngine.UI.Extensions.FlowLayoutGroup>() != null)
            {
                m_TagItemMaxWidth = TagGrid.GetComponent<RectTransform>().sizeDelta.x;
            }


            LevelTagItem.Hide();
            foreach (KeyValuePair<int, LevelTagItem> pair in m_LevelTagItemDict)
            {
                pair.Value.Hide();
            }

            SetModeTags();

            SetCustomTags();
        }

        /// <summary>
        /// Level modes 0, 1 and 2 get fixed labels, and any other mode gets an empty label. The
        /// mode tag is always added first, followed by a type Two tag when interest is 1.
        /// </summary>
        private void SetModeTags()
        {
            string text = "";

            int levelMode = _info.levelmode;
            if (levelMode == 0)//跑酷
            {
                text = "跑酷";
            }
            else if (levelMode == 1) //自由模式
            {
                text = "自由";
            }else if (levelMode == 2)
            {
                //飞行
                text = "飞行";
            }
            AddLevelTagItem(LevelTagType.One, text);
            if (_info.interest == 1)//奖励     
            {
                text = "奖励";
                AddLevelTagItem(LevelTagType.Two, text);
            }
        }

        /// <summary>
        /// Pairs each tag name with the weight at the same index. A missing or unparsable weight
        /// defaults to 99, so names [a,b] with points ["12"] give weights 12 and 99.
        /// </summary>
        protected virtual void SetCustomTags()
        {
            var tagName = Util.UtilString.GetHotTagTexts(_info.sortLabels);
            var tagPoint = Util.UtilString.GetMyTagPoint(_info.sortLabels);
            int len = tagName.Length;
            for (int i = 0; i < len; i++)
            {
                float weightValue = 99;
                if (i < tagPoint.Length && float.TryParse(tagPoint[i], out var point))
                {
                    weightValue = point;
                }
                AddLevelTagItem(LevelTagType.Three, tagName[i], weightValue);
            }
        }

        /// <summary>
        /// Reuses the pooled tag at the current index or creates one under TagGrid, subscribing to
        /// it only at creation. A tag shows only while the running width plus m_CustomMinWidth
        /// fits, except type None, and hidden tags still add their width. For type Three, tags from
        /// the fifth position onward are hidden, and so are tags among the first four whose weight
        /// is below 20. The mode tags count toward these positions.
        /// </summary>
        public void AddLevelTagItem(LevelTagType type,string text, float tagpoint = 99)
        {
            LevelTagItem tagItem = null;
            m_LevelTagItemDict.TryGetValue(m_TagItemIndex,out tagItem);
            if (tagItem == null)
            {
                tagItem = GameObject.Instantiate(LevelTagItem);
                tagItem.transform.SetParent(TagGrid, false);
                m_LevelTagItemDict.Add(m_TagItemIndex,tagItem);
                tagItem.OnTagClick += OnTagClick;
            }

            tagItem.SetTag(type, text);
            var showFlag = true;
            m_TagItemMinWidth += tagItem.GetMinWidth();
            if (m_TagItemMinWidth + m_CustomMinWidth > m_TagItemMaxWidth)
            {
                showFlag = (type == LevelTagType.None);
            }

            if (showFlag)
            {
                tagItem.Show();
            }
            else
            {
                tagItem.Hide();
            }

            m_TagItemIndex++;

            if (m_TagItemIndex > 4 && type == LevelTagType.Three)
            {
                tagItem.Hide();
                return;
            }

            if(m_TagItemIndex<= 4 && type == LevelTagType.Three && tagpoint < 20)
            {
                tagItem.Hide();
                return;
            }
        }

        protected virtual void OnTagClick(LevelTagType type, string text)
        {
            
        }

        /// <summary>
        /// First drops the previous download subscription, so a late download for an earlier level
        /// cannot overwrite this thumbnail. An empty imageLarge shows the default sprite. Otherwise
        /// the cached .remotelevelthumb for the id is tried, and imageLarge_1 is downloaded only if
        /// that gives no sprite.
        /// </summary>
        private void UpdateThumbImage()
        {
            RemoteListener();
            if (string.IsNullOrEmpty(_info.imageLarge))
            {
                SetDefaultImage();
                return;
            }

            Sprite sp = ResourceModule.CreateUISprite(ResourceModule.GetImagePathFromCache(_info.id + ".remotelevelthumb"), Thumb.rectTransform.rect);
            if (sp != null)
            {
                Thumb.sprite = sp;
            }
            else
            {
                _downloader = NetManager.GetInstance().SendDownloadRequest(_info.imageLarge_1);
                _downloader.DownloadCompleteEvent += OnDownloadComplete;
            }
        }

        private void SetDefaultImage()
        {
            if (Thumb)
            {
                Thumb.sprite = ResourceModule.GetSprite("thumbs/remote");
            }
        }

        /// <summary>
        /// Empty data or a destroyed Thumb falls back to the default image path. Otherwise the
        /// bytes are saved under the level id and read back from the cache.
        /// </summary>
        private void OnDownloadComplete(Downloader obj)
        {
            RemoteListener();
            if (obj.DownloadData.Length == 0)
            {
                SetDefaultImage();
                return;
            }

            if (Thumb == null)
            {
                SetDefaultImage();
                return;
            }

            ResourceModule.SaveImageToCache(obj.DownloadData, _info.id.ToString(),".remotelevelthumb");
            Thumb.sprite = ResourceModule.CreateUISprite(ResourceModule.GetImagePathFromCache(_info.id + ".remotelevelthumb"), Thumb.rectTransform.rect);
        }


        private void RemoteListener()
        {
            if (_downloader != null)
            {
                _downloader.DownloadCompleteEvent -= OnDownloadComplete;
            }
        }

        public void Refresh()
        {
            UpdateView();
        }

        protected virtual void UpdatePraise(PraiseInfo praiseInfo)
        {

        }


        /// <summary>
        /// Unsubscribes so a download that finishes after destruction does not call back into this
        /// row.
        /// </summary>
        private void OnDestroy()
        {
            RemoteListener();
        }
    }


}
