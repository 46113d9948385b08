/*
 * Contract for objects that are reset when switching between editing and playing.
 */
namespace Script.Interfaces
{
    public interface IRestorable
    {
        /**
         * 复原到编辑状态
         */
        void RestoreToEdit();

        /**
         * 复原到游戏状态
         */
        void RestoreToPlay();
    }
}
