/*
 * Carries a draw mode plus the source id, id–string pairs or custom payload each mode's drawer is
 * built from.
 */
using System.Collections.Generic;
using Script.Operation;
using UgcCore.DataCore;

namespace Script.GameEditor.Operation.Params
{
    public sealed class StateDrawParams : StateParams
    {
        public BlockDrawMode DrawMode;
        public int SrcId;
        public List<UTuple<int, string>> DataList;
        public object CustomParams;
    }
}
