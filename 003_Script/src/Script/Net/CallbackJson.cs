/*
 * Holds one server reply: a command number, an error code and text, a JSON payload and a token.
 */
using Newtonsoft.Json.Linq;

namespace Script.Net
{
    public class CallbackJson
    {
        public int cmd;
        public int errCode;
        public string err;
        public JObject message;
        public string token;
    }
}
