using Script.Manager.Net;
using Newtonsoft.Json.Linq;

namespace Script.Interfaces
{
    /// <summary>
    /// 网络命令处理接口
    /// </summary>
    public interface INetCallbackHandler
    {
        /// <summary>
        /// 获取处理的网络命令Id
        /// </summary>
        CmdId GetCmdId();

        /// <summary>
        /// Returns a bool so the handler can report whether it dealt with the error.
        /// </summary>
        bool ProcessError(int code, string errorMessage);
        
        /// <summary>
        /// Net中会调用ProcessMessage
        /// </summary>
        void ProcessMessage(JToken message);
    }
}
