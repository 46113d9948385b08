/*
 * Serializable group of edit source items that share one page id and page name.
 */
using System.Collections.Generic;

namespace Script.Manager.Config.ConfigData {
    [System.Serializable]
    public class EditSourcePageData {
        public int PageId;
        public string PageName;
        public List<EditSourcePageItemData> Data = new List<EditSourcePageItemData>();
    }
}
