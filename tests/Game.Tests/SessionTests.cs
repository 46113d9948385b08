using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rest of the account jobs and the start's remaining jobs, each through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class SessionTests
    {
        const int Port = 18090;
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Account = "Canvas/LayerWindow/AccountPanel(Clone)/";
        const string Email = "Canvas/LayerWindow/RegisterEmailPanel(Clone)/registerObj/";

        static GameServer Server(string data, TextWriter log = null)
        {
            return new GameServer(Port, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = log ?? TextWriter.Null };
        }

        static JsonNode Stored(string data)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0];
        }

        static string[] LoggedIn(params string[] more) { return AccountTests.TypedLogin.Concat(more).ToArray(); }

        [Fact]
        public void BindingAnEmailInTheAccountViewKeepsItAndShowsItMasked()
        {
            string data = AccountTests.Seed("Runner");
            GameServer server = Server(data);
            server.Start();
            try
            {
                string[] open = { "click " + Main + "RoleInfoBtn", "click " + Account + "accountToggle", "click " + Account + "accountView/emailBtn",
                    "text " + Email + "UserText ann@mail.com" };
                Host.Run(data, LoggedIn(open).Concat(new[] { "click " + Email + "CodeBtn", "wait 300" }).ToArray());
                string code = server.GetVerificationCode("ann@mail.com");
                string output = Host.Run(data, new[] { "until " + Main + "RoleInfoBtn" }.Concat(open).Concat(new[] { "text " + Email + "CodeText " + code, "text " + Email + "PasswordText secret1",
                    "text " + Email + "ConfirmText secret1", "click " + Email + "ConfirmBtn", "wait 300", "screen" }).ToArray());
                Assert.Equal("ann@mail.com", (string)Stored(data)["email"]);
                Assert.Contains("emailText: a****n@mail.com", output);
                Assert.Contains("phoneText: 138****8000", output);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void QQAndWeChatLoginAreRefusedByTheSignInServiceAndNoLoginIsSent()
        {
            string output = Host.Run(Host.NewDataFolder(), "until " + Login + "LoginBtn", "click " + Login + "qqLoginBtn",
                "click " + Login + "weChatLoginBtn", "wait 10", "screen");
            Assert.Contains("QQ >>> onError = -1", output);
            Assert.Contains("WeiXin >>> onError = -1", output);
            Assert.DoesNotContain("cmd 10000", output);
            Assert.Contains("    LoginPanel(Clone)", output);
        }

        [Fact]
        public void WithoutTheTermsAgreedNoLoginIsSentAndTheChoiceIsKept()
        {
            string data = AccountTests.Seed("Runner");
            string output = Host.Run(data, "until " + Login + "LoginBtn", "click " + Login + "userAgreementToggle",
                "text " + Login + "UserName 13800138000", "text " + Login + "Password secret1", "click " + Login + "LoginBtn", "wait 60", "screen");
            Assert.Contains("Message: 请勾选下方的服务协议，即可登录游戏", output);
            Assert.DoesNotContain("cmd 10000", output);
            Assert.Contains("\"UserPrivacyAgreement\":0", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        }
    }
}
