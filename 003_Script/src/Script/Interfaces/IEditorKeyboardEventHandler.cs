using UnityEngine;

namespace Script.Interfaces
{
    /// <summary>
    /// 监听编辑器的键盘事件处理
    /// </summary>
    public interface IEditorKeyboardEventHandler
    {
        /// <summary>
        /// 处理键盘按下
        /// </summary>
        /// <param name="keyString"></param>
        bool OnKeyDown(string keyString);
        
        /// <summary>
        /// 处理键盘抬起
        /// </summary>
        bool OnKeyUp(string keyString);
    }
}
