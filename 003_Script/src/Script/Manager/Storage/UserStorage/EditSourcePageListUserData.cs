/*
 * Persists edit-source items grouped into pages: callers fill SourceList, and when
 * OnBeforeSerialize runs the items are regrouped by PageId into the stored page dictionary, which
 * the getters read back.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Script.Manager.Config.ConfigData;

namespace Script.Manager.Storage.UserStorage
{
    [JsonObject(MemberSerialization.OptOut)]
    public class EditSourcePageListUserData : UserStorageData
    {
        /// <summary>
        /// Only this grouped form is written out, because JSON ignores SourceList; after loading,
        /// the pages come from here.
        /// </summary>
        [JsonProperty] private Dictionary<int, EditSourcePageData> _pageList = new Dictionary<int, EditSourcePageData>();
        public int EditDisplayMode;
        [JsonIgnore]
        public List<EditSourcePageItemData> SourceList;

        public int GetPageCount()
        {
            return _pageList.Count;
        }

        public List<int> GetPageNumList()
        {
            return _pageList.Keys.ToList();
        }

        public EditSourcePageData GetPageData(int pageId)
        {
            _pageList.TryGetValue(pageId, out var pageData);
            return pageData;
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();

            // With no SourceList, the previously loaded pages are kept rather than cleared.
            if (SourceList == null) return;
        
            _pageList.Clear();
            foreach (var each in SourceList)
            {
                // The first item seen for a page supplies its PageName and later items only
                // append: items on pages 2, 1, 2 give page 2 two entries in source order.
                if (!_pageList.ContainsKey(each.PageId))
                {
                    var pageData = new EditSourcePageData();
                    pageData.PageId = each.PageId;
                    pageData.PageName = each.PageName;
                    pageData.Data = new List<EditSourcePageItemData>();
                    _pageList[each.PageId] = pageData;
                }
                _pageList[each.PageId].Data.Add(each);
            }
        }
    }
}
