/*
 * A SingleDraw that, once the object exists, hands its stored custom skin parameters (size, image
 * path and image id) to the new object through ICustomSkinBlock.
 */
using Script.GameEditor.Operation.Params.CustomParams;
using Script.Interfaces;

namespace Script.GameEditor.Operation.Handle
{
    public class CustomSingleDraw : SingleDraw
    {
        private readonly CustomSkinDrawParams _skinDrawParams;

        public CustomSingleDraw(int srcId, CustomSkinDrawParams drawParams) : base(srcId)
        {
            _skinDrawParams = drawParams;
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            (_editObject as ICustomSkinBlock).SetCustomData(_skinDrawParams);
        }
    }
}
