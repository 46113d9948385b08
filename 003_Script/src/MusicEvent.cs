/*
 * A common event with the fixed name MusicPlayEvent that carries whether music is running;
 * GetEventName always returns that constant.
 */
using UgcCore.EventCore.EventImplements;

public class MusicEvent : CommonEvent
{
    public const string MusicPlayEvent = "music_event";
    public bool IsRunning;
    public MusicEvent(bool isRunning):base(MusicPlayEvent)
    {
        IsRunning = isRunning;
    }

    public override string GetEventName()
    {
        return MusicPlayEvent;
    }
}
