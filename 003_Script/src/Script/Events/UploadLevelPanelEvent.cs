/*
 * Carries a level id string under a caller-given name, with OpenUploadLevelPanel as the defined
 * name.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class UploadLevelPanelEvent : CoreEvent
    {
        public static string OpenUploadLevelPanel = "open_upload_level_panel";
        public string LevelId;

        public UploadLevelPanelEvent(string eventName, string levelId) : base(eventName)
        {
            LevelId = levelId;
        }
    }
}
