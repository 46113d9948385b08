/*
 * Reward refresh event, always named RefreshEvent; the parameterless constructor leaves Type at
 * its default value and Num at zero.
 */
using Script.UILogic.Shop;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class RewardEvent : CommonEvent
    {
        public const string RefreshEvent = "RewardEvent.RefreshEvent";
        public MailRewardDataType Type;

        public int Num;
        
        public RewardEvent(MailRewardDataType type, int num): base(RefreshEvent )
        {
            Type = type;
            Num = num;
        }
        
        public RewardEvent() : base(RefreshEvent)
        {
           
        }
    }
}
