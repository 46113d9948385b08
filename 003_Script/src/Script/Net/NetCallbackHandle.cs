/*
 * Base handler with do-nothing defaults. Subclasses must supply a command id, and errors report
 * false unless ProcessError is overridden.
 */
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Net;

namespace Script.Net
{
    public abstract class NetCallbackHandle : INetCallbackHandler
    {
        public abstract CmdId GetCmdId();
        public virtual bool ProcessError(int code, string errorMessage)
        {
            return false;
        }

        public virtual void ProcessMessage(JToken message)
        {
        }
    }
}
