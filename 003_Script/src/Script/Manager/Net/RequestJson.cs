/*
 * Envelope serialized around each request; NetManager fills only cmd and message.
 */
namespace Script.Manager.Net
{
    public class RequestJson
    {
        public int cmd;
        public int errCode;
        public string err;
        public string token;
        public RequestMessage message;
    }
}
