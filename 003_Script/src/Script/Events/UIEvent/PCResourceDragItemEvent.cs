/*
 * Reports a resource item dragged on PC under one fixed name, with its source id, a draw flag,
 * optional custom parameters and an optional list of created block entries as int and string
 * pairs.
 */
using System.Collections.Generic;
using Script.GameEditor.Operation.Params;
using Script.Manager.Object.ObjectData;
using UgcCore.DataCore;
using UgcCore.EventCore;

namespace Script.Events.UIEvent
{
    public class PCResourceDragItemEvent : CoreEvent
    {
        public const string PCRESOURCERRAGITEMEVENT = "pc_resource_drag_item";

        public int  SrcId;
        public bool IsDraw;
        /// <summary>
        /// The constructor does not set this, so callers assign it afterwards.
        /// </summary>
        public BlockDrawMode                        DrawMode;
        public object                               CustomParams;
        public List<UTuple<int,string>> CreatedBlockDataList;

        /// <summary>
        /// With only an id, IsDraw is true and the list and parameters stay null.
        /// </summary>
        public PCResourceDragItemEvent(int id, bool isDraw = true, List<UTuple<int,string>> dataList = null, object customParams = null) : base(PCRESOURCERRAGITEMEVENT)
        {
            IsDraw           = isDraw;
            SrcId            = id;
            CreatedBlockDataList = dataList;
            CustomParams     = customParams;
        }
    }
}
