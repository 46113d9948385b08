/*
 * A UI event aimed at the CreateLevelInfoPanel type that carries an event name, "open" by default,
 * and an optional LevelInfo; CREATELEVEL and RENAMELEVEL are other names it can carry.
 */
using Script.Manager.Level;
using Script.UILogic.LevelFileListPanel;
using UgcCore.EventCore;

public class CreateLevelInfoPanelEvent : UICoreEvent
{
    public LevelInfo levelInfo;
    public const string CREATELEVEL = "create_level";
    public const string RENAMELEVEL = "rename_level";
    public CreateLevelInfoPanelEvent(string eventName = "open",LevelInfo level = null)
        :base(typeof(CreateLevelInfoPanel), eventName)
    {
        currentEvent = eventName;
        levelInfo = level;
    }
}
