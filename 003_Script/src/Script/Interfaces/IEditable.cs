using Script.Manager.Game.State;

namespace Script.Interfaces
{
    /// <summary>
    /// Combines the copy, select, drag and erase contracts, so an implementer must satisfy all four
    /// on top of its own members.
    /// </summary>
    public interface IEditable : ICopyable, ISelectable, IDragable, IErasable
    {
        /// <summary>
        /// 能否放置入场景
        /// </summary>
        bool CanBePutIn();

        /// <summary>
        /// 是否可被回收
        /// </summary>
        bool CanBecovered();
        
        /// <summary>
        /// 获取ID
        /// </summary>
        int GetId();
        
        /// <summary>
        /// 销毁物体
        /// </summary>
        void Destroy();
    }
}
