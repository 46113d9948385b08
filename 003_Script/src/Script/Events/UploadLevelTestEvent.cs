/*
 * Marks the start of an upload level test; the constructor sets only the name, so the test type
 * and trick are assigned afterwards.
 */
using Script.Manager.Level.LevelPlayTrick;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class UploadLevelTestEvent : CommonEvent
    {
        public const string UploadLevelStart = "upload_level_start";
        public UploadLevelTestType TestType;
        public LevelPlayUploadTrick LevelTrick;

        public UploadLevelTestEvent(string eventName) : base(eventName)
        {
        }
    }
}
