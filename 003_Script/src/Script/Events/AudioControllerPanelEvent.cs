/*
 * Data-free event whose static name asks for the audio controller panel to be opened.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class AudioControllerPanelEvent : CoreEvent
    {
        public static string OpenAudioControllerPanel = "open_audio_controller_panel";
        public AudioControllerPanelEvent(string eventName) : base(eventName)
        {
        }
    }
}
