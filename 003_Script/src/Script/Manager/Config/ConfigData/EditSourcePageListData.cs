/*
 * Groups the flat SourceList of page items into pages keyed by PageId and answers page queries
 * from that grouping. Page ids listed in storePages are left out of GetPageNumList but remain
 * reachable through GetPageData and counted by GetPageCount.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    public class EditSourcePageListData : ConfigObject {
        public List<EditSourcePageItemData> SourceList;

        private Dictionary<int, EditSourcePageData> _pageList = new Dictionary<int, EditSourcePageData>();

        public int GetPageCount() {
            return _pageList.Count;
        }

        /// <summary>
        /// Pages 1, 2 and 5 with storePages holding 5 give the list 1, 2.
        /// </summary>
        public List<int> GetPageNumList() {
            var result = new List<int>();
            foreach (var key in _pageList.Keys.ToList()) {
                if (!storePages.Contains(key)) {
                    result.Add(key);
                }
            }

            return result;
        }

        /// <summary>
        /// Serialized list of page ids treated as store pages; GetStorePages returns this same list
        /// instance.
        /// </summary>
        public List<int> storePages = new List<int> {};
        public List<int> GetStorePages() {
            return storePages;
        }
        

        public EditSourcePageData GetPageData(int pageId) {
            EditSourcePageData result;
            _pageList.TryGetValue(pageId, out result);
            return result;
        }

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();
            _pageList.Clear();
            // A page is created on the first item carrying its PageId, so its PageName comes from
            // that item; later items only add to Data in list order.
            foreach (var itemData in SourceList) {
                if (!_pageList.ContainsKey(itemData.PageId)) {
                    var pageData = new EditSourcePageData();
                    pageData.PageId = itemData.PageId;
                    pageData.PageName = itemData.PageName;
                    pageData.Data = new List<EditSourcePageItemData>();
                    _pageList.Add(pageData.PageId, pageData);
                }

                _pageList[itemData.PageId].Data.Add(itemData);
            }
        }
    }
}
