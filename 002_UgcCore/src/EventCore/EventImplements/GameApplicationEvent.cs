/*
 * Named application event, with string constants for the config-ready and data-ready event names.
 */
namespace UgcCore.EventCore.EventImplements
{
    public class GameApplicationEvent : CoreEvent
    {
        public GameApplicationEvent(string eventName) : base(eventName)
        {
        }
        
        public const string CONFIG_INITED = "config_inited";

        public const string DATA_INITED = "data_inited";
    }
}
