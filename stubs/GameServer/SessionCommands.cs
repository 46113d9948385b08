// Stand-in of the game's server (not rebuilt): the start's remaining requests and the activation code.
//   AccountActivity 10018      Script.Net.ActivityReceiveCallbackMessage {flat} (ActivationPanel): no code is
//                              accepted, so flat is always false
//   POST /web/gameNotice?type=N  Notice.NoticeMessageCallBack {datas: [{id, title, content, language, type, sort}]}
//                              (NetNotice, ServerNoticePanel): the notices of that type kept in <data>/notices.json,
//                              {"<type>": [notice, ...]}; none when the file is missing
//   GET /web/login_url         two lines, the WeChat and the QQ login page addresses (GamePlatform.RequestThirdPartLoginUrl)
//   POST /app/log/inPutLog     an analytics report, Script.DataAnalysis.AnalysisMsg as JSON (DataAnalysisCenter.Send)
//   GET /app/game/printout     a level event, ?accId=&oper=&gameId= (DataAnalysisCenter.SendDataAnalysis)
// Both analytics routes record the report as one line of JSON in <data>/analysis.log and answer {errCode: 0}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public partial class GameServer
    {
        private JsonObject DoAccountActivity(AccountRecord account, JsonObject msg)
        {
            WriteLog("activation code refused for account " + account.accId);
            return new JsonObject {["flat"] = false};
        }

        /// <summary>Answers the start's and the analytics' routes; false when the path is none of them.</summary>
        private bool RouteSession(HttpListenerContext context, string path, string query)
        {
            string reply;
            switch (path)
            {
                case "/web/gameNotice":
                {
                    string type = GetQueryParam(query, "type") ?? "";
                    string file = Path.Combine(DataDir, "notices.json");
                    JsonNode notices = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))?[type] : null;
                    reply = new JsonObject {["datas"] = notices != null ? notices.DeepClone() : new JsonArray()}.ToJsonString(WireJson);
                    WriteLog("notices of type " + type + ": " + (notices is JsonArray list ? list.Count : 0));
                    break;
                }
                case "/web/login_url":
                    reply = BaseUrl + "web/login_tmp?type=wx\n" + BaseUrl + "web/login_tmp?type=qq";
                    WriteLog("third-party login addresses");
                    break;
                case "/app/log/inPutLog":
                case "/app/game/printout":
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    var record = new JsonObject {["time"] = DateTime.UtcNow.ToString("o"), ["path"] = path, ["query"] = query};
                    record["report"] = body.Length > 0 ? JsonNode.Parse(body) : null;
                    lock (_lock)
                    {
                        File.AppendAllText(Path.Combine(DataDir, "analysis.log"), record.ToJsonString(WireJson) + "\n");
                    }
                    WriteLog("analytics " + path + " " + (body.Length > 0 ? body : query));
                    reply = new JsonObject {["errCode"] = ErrorCode.OK}.ToJsonString(WireJson);
                    break;
                }
                default:
                    return false;
            }
            WriteBytes(context.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply));
            return true;
        }
    }
}
