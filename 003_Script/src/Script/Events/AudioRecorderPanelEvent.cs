/*
 * Data-free event whose static name asks for the audio recorder panel to be opened.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class AudioRecorderPanelEvent : CoreEvent
    {
        public static string OpenAudioRecorderPanel = "open_audio_recorder_panel";
        public AudioRecorderPanelEvent(string eventName) : base(eventName)
        {
        }
    }
}
