/*
 * Generic decoration that only moves itself to layer 1; everything else comes from EditObject.
 */
using Script.Manager.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    /// <summary>
    /// 装饰
    /// </summary>
    public class Decoration:EditObject
    {
        public Decoration(EditObjectData objectData) : base(objectData)
        {
        }

        public override int GetLayerIndex()
        {
            return 1;
        }

    }
}
