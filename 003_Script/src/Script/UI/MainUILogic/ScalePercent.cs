/*
 * Indicator, deactivated at wake, that appears for two seconds when a stage_scale event reports
 * exactly 100 percent. Events are ignored while it is already visible or when the percent is
 * anything else.
 */
using Script.Events;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UI.MainUILogic
{
    public class ScalePercent : MainUI
    {
        void Awake()
        {
            gameObject.SetActive(false);
        }

        protected override void OnInited()
        {
            base.OnInited();
            _uiEventCenter.AddEventListener("stage_scale",OnStageScale);
        }

        private void OnStageScale(CoreEvent obj)
        {
            // Ignoring events while visible keeps at most one pending Hide timer.
            if (Visible)
            {
                return;
            }
            var stageScaleEvent = obj as StageScaleEvent;
            if (stageScaleEvent.Percent != 100)
            {
                return;
            }
            Show();
        }

        void Show()
        {
            Visible = true;
            // Invoke finds Hide by its name as a string, so renaming Hide silently stops the panel
            // from hiding.
            Invoke("Hide",2);
        }

        void Hide()
        {
            Visible = false;
        }
    }
}
