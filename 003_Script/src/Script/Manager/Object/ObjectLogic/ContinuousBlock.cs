/*
 * A block whose displayed content depends on a bit mask of connected sides. SideFlag indexes the
 * PositionList from PhysicsContinuousSettings to pick a content id. Whenever the mask changes, the
 * current content is removed and the content for the new id is loaded.
 */
using Script.Config.ConfigData;
using Script.Manager.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    public class ContinuousBlock : Block
    {
        private ContinuousBlockData _continuousBlockData;

        public ContinuousBlock(ContinuousBlockData objectData) : base(objectData)
        {
            _continuousBlockData = objectData;
            // Set in the constructor so ContentId matches SideFlag before LoadRealContent reads
            // it.
            objectData.ContentId = GetContentIdBySide(objectData.SideFlag);
        }

        protected override void LoadRealContent(int srcId = -1)
        {
            // The srcId argument is ignored; the id always comes from the side mask.
            base.LoadRealContent(_continuousBlockData.ContentId);
        }

        private int GetContentIdBySide(byte side)
        {
            PhysicsContinuousSettings settings = GetConfigData<PhysicsContinuousSettings>();
            // SideFlag is used directly as the list index, so mask 5 reads entry 5; the list needs
            // an entry for every mask value in use.
            return settings.PositionList()[side];
        }

        public void AddSide(byte side)
        {
            if (side == 0)
                return;

            SetSide((byte) (_continuousBlockData.SideFlag | side));
        }

        public void RemoveSide(byte side)
        {
            if (side == 0)
                return;

            // Example: removing 0b0100 from flags 0b0110 inverts it to 0b11111011, and the AND
            // gives 0b0010.
            side = (byte) ~side;

            SetSide((byte) (_continuousBlockData.SideFlag & side));
        }

        public void SetSide(byte side)
        {
            // An unchanged mask skips the content reload.
            if (_continuousBlockData.SideFlag == side)
                return;

            _continuousBlockData.SideFlag = side;

            RemoveContent();

            _continuousBlockData.ContentId = GetContentIdBySide(_continuousBlockData.SideFlag);

            LoadRealContent();
        }
    }
}
