/*
 * A BossBlock variant that only sets _isEditableByPlayer to true when constructed.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class EditableBoss : BossBlock
    {
        public EditableBoss(BossBlockJsonData objectData) : base(objectData)
        {
            _isEditableByPlayer = true;
        }
    }
}
