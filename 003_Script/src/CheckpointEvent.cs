/*
 * Carries a remote level list item and a show flag to the CheckpointCompetePanel type, under an
 * event name that defaults to "open".
 */
using UgcCore.EventCore;

public class CheckpointEvent : UICoreEvent
{
    public const string PRAISE = "praise";
    public Script.UILogic.RemoteLevel.RemoteLevelListItemBase remoteLevelListItem;
    public bool isShow;

    public CheckpointEvent(Script.UILogic.RemoteLevel.RemoteLevelListItemBase _remoteLevelListItem, bool _isShow = true, string eventName = "open")
        : base(typeof(Script.UILogic.CheckpointCompletePanel.CheckpointCompetePanel), eventName)
    {
        // currentEvent is set to the same name that is passed to the base constructor.
        currentEvent = eventName;
        this.remoteLevelListItem = _remoteLevelListItem;
        isShow = _isShow;
    }
}
