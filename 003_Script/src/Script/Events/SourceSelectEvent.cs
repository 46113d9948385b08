/*
 * Reports a selection in a source list under one fixed name, locating it by page id, row and
 * index, and keeps a reference to that row's item data list rather than a copy.
 */
using System.Collections.Generic;
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class SourceSelectEvent : CommonEvent
    {
        public const string SourceSelect = "source_select_event";

        public int PageId;

        public int Row;

        public int Index;
        
        public List<ISourceDisplayItemData> RowSourceData;

        public SourceSelectEvent(int pageId, int row, int index, List<ISourceDisplayItemData> listData) : base(SourceSelect)
        {
            PageId = pageId;
            Row = row;
            Index = index;
            RowSourceData = listData;
        }
    }
}
