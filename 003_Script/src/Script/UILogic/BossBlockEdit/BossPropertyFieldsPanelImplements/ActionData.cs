/*
 * Plain data for an action: a state number, a loop flag, a loop mode and a loop count.
 */
namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class ActionData
    {
        public int ActionState;
        public bool IsLoop;
        public int LoopMode;
        public int LoopCount;
    }
}
