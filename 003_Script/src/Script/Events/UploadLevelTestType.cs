/*
 * Two upload test modes: ThroughAll is 0 and StartFromRevivePoint is 1.
 */
using Script.Manager.Level.LevelLoader;
using Newtonsoft.Json.Linq;

namespace Script.Events
{
    public enum UploadLevelTestType
    {
        ThroughAll = 0,
        StartFromRevivePoint = 1,
    }
}
