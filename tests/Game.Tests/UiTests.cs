/*
 * Tests that AddUI loads an element by its configured resource id, places it under its layer's
 * root a frame later, calls OnInited with the canvas, and raises UIAdded even when the layer does
 * not exist.
 */
using UgcCore.EventCore.EventImplements;
using UgcCore.ResourcesCore;
using UgcCore.UICore;
using Xunit;

namespace Game.Tests
{
    /// <summary>A UI element whose layer comes from its prefab.</summary>
    class Panel : UIMonoBehaviour
    {
        /// <summary>
        /// Set from the prefab's "fields" JSON, and returned as the layer index.
        /// </summary>
        public int Layer;
        public UICanvas InitedWith;
        public override int GetLayerIndex() { return Layer; }
        /// <summary>
        /// Records the canvas the element was initialised with, for the Same assert.
        /// </summary>
        protected override void OnInited() { InitedWith = _canvas; }
    }

    [Collection("Player")]
    public class UiTests
    {
        [Fact]
        public void AddUiPutsTheLoadedElementOnItsLayerAFrameLater()
        {
            Apps.Reset();
            using var roots = new TempRoots();
            // Each prefab names this Panel type; layer 0 exists and layer 3 does not.
            roots.Resource("ui/panel", Apps.Prefab("panel", "{\"type\": \"Game.Tests.Panel\", \"fields\": {\"Layer\": 0}}"));
            roots.Resource("ui/stray", Apps.Prefab("stray", "{\"type\": \"Game.Tests.Panel\", \"fields\": {\"Layer\": 3}}"));
            var config = Apps.Config();
            config.GameResourceConfigData.UiResourceData[5] = new UIResourceItemData { Id = 5, Path = "ui/panel" };
            config.GameResourceConfigData.UiResourceData[6] = new UIResourceItemData { Id = 6, Path = "ui/stray" };
            UICanvas canvas = Apps.Start(config).AppUiCanvas;
            string added = "";
            canvas.GetUiEventCenter().AddEventListener(UIAddedEvent.UIAdded, e => added += ((UIAddedEvent)e).Id + " ");

            canvas.AddUI(5);
            canvas.AddUI(6);
            // The load has not finished right after the call, so the element appears only after
            // frames have run.
            Assert.Null(canvas.GetUiElement(5));
            Apps.Run(2);

            var panel = canvas.GetUiElement<Panel>(5);
            Assert.Equal("Main", panel.transform.parent.name);
            Assert.Same(canvas, panel.InitedWith);
            // No layer 3: the event still fires but the element is not kept.
            Assert.Equal("5 6 ", added);
            Assert.Null(canvas.GetUiElement(6));
            // Id 99 was never added, and the call still hides element 5.
            canvas.SetUIVisible(false, 5, 99);
            Assert.False(panel.gameObject.activeSelf);
            // Height ratio only: 1080 / 720.
            Assert.Equal(1.5f, canvas.GetUiScaleRatio());
        }
    }
}
