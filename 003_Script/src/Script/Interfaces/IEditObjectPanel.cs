using Script.Manager.Object;
using Newtonsoft.Json.Linq;

namespace Script.Interfaces
{
    /// <summary>
    /// Returns an array because one panel can serve several object types.
    /// </summary>
    public interface IEditObjectPanel
    {
        /// <summary>
        /// 获取当前编辑物体类型
        /// </summary>
        /// <returns></returns>
        ObjectType[] GetObjectTypes();
        
        /// <summary>
        /// 请求编辑
        /// </summary>
        /// <param name="objectEditable"></param>
        void SetObjectData(IPanelEditableObject objectEditable);
    }
}
