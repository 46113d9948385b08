/*
 * Background built from a user image instead of a prefab. After the base content loads, it reads
 * the first listed image from the level's background folder and turns it into a sprite on a child
 * object. That child is then set up as a BackgroundItem that loops on both axes. If there is no
 * name or no image data, only the base content is kept.
 */
using Script.Manager.Level;
using UgcCore.ObjectCore.Logic;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Module.Stage.StageBackground
{
    public class CustomBackground : Background
    {
        private BackgroundInfo _imageData;
        public CustomBackground(int srcId, BackgroundInfo info): base(srcId)
        {
            _objectData.SrcId = srcId;
            _imageData = info;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            if (_imageData.ImageName == null || _imageData.ImageName.Count < 1)
            {
                return;
            }
            var bytes = new LevelSourceHandler("").GetImage("background/" + _imageData.ImageName[0]);
            if (bytes == null)
            {
                return;
            }

            Sprite s = ImageUtil.CreateSprite(bytes, 100, 100);

            var gameObject = new GameObject("Item");
            gameObject.transform.SetParent(_content.transform);
            var sp = gameObject.AddComponent<SpriteRenderer>();
            sp.sprite = s;
            sp.color = _initColor;
            gameObject.transform.localScale = _imageData.Scale * Vector3.one;

            var item = gameObject.AddComponent<BackgroundItem>();
            item.IsLoopX = true;
            item.IsLoopY = true;
            item.isBottomJustify = true;
            item.IsFllowCameraHeight = true;
            // The item moves at half the configured speed, so an HSpeed of 2 gives 1.
            item.speedMutil = _imageData.HSpeed * 0.5f;
            item.EnableChangeBackgroundColor = false;
            // The controller is added last, after the item exists, because its Awake collects the
            // IBackgroundItem components in the children at that moment.
            _content.AddComponent<BackgroundController>().isCustom = true;
        }
    }
}
