/*
 * Reports which start game panel button was clicked, always under the fixed click name, by storing
 * the button value.
 */
using Script.UI;
using UgcCore.EventCore;

namespace Script.Events
{
    public class StartGamePanelEvent : CoreEvent
    {
        public static string StartGamePanelButtonClick = "start_game_panel_button_click";
        public StartGamePanelButton ClickedButton;

        public StartGamePanelEvent(StartGamePanelButton button) : base(StartGamePanelButtonClick)
        {
            ClickedButton = button;
        }
    }
}
