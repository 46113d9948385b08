/*
 * On init, loads the DebugPanel prefab from Resources and instantiates it under the scene object
 * named Canvas. It then registers OnCheckHotkey as a timer update callback that shows or hides the
 * panel on a key chord.
 */
using Script.UILogic.DebugPanel;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Module.Debug
{
    public class DebugModule : GameModuleBase
    {
        public DebugPanel DebugPanel;

        protected override void OnInited()
        {
            base.OnInited();
            
            InitPanel();
        }

        private void InitPanel()
        {
            var go = Resources.Load<GameObject>("DebugPanel");
            DebugPanel = GameObject.Instantiate(go).GetComponent<DebugPanel>();
            DebugPanel.name = "DebugPanel";
            var canvasGo = GameObject.Find("Canvas");
            // Passing false keeps the panel's local layout rather than its world position when it
            // joins the canvas.
            DebugPanel.transform.SetParent(canvasGo.transform, false);
            Timer.AddUpdateEvent(OnCheckHotkey);
        }

        private void OnCheckHotkey(float obj)
        {
            // Ctrl and Shift must be held, and GetKeyDown fires only on the frame Home goes down,
            // so holding the keys toggles the panel once.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Home))
            {
                DebugPanel.ShowOrHide();
            }
        }
    }
}
