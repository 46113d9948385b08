/*
 * Group block data whose SrcId is fixed to the group block id. Size is set from outside through
 * SetSize and is zero until then.
 */
namespace Script.Manager.Object.ObjectData
{
    using UnityEngine;

    public class GroupBlockData : EditObjectData
    {
        public string BlockGroupData;
        private Vector3 _size;

        public GroupBlockData()
        {
            SrcId = (int)ObjectSpecialSrcId.GroupBlockSrcId;
        }

        public override Vector3 Size => _size;

        public void SetSize(Vector3 size)
        {
            _size = size;
        }
    }
}
