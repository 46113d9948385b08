/*
 * A common object with no behaviour of its own: its container is named "KillWall" and it sits on
 * layer index 0.
 */
using Script.Manager.Object.ObjectData;
using UgcCore.ObjectCore.Logic;

namespace Script.Manager.Object.ObjectLogic
{
    public class KillWall : CommonObject
    {
        public KillWall(EditObjectData objectData) : base(objectData)
        {
        }

        protected override string GetContainerName()
        {
            return "KillWall";
        }
        public override int GetLayerIndex()
        {
            return 0;
        }
    }
}
