/*
 * A TextBlock that always reports layer index 2, regardless of the base class's value.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class BottomTextBlock : TextBlock
    {
        public BottomTextBlock(TextBlockData objectData) : base(objectData)
        {

        }

        public override int GetLayerIndex()
        {
            return 2;
        }
    }
}
