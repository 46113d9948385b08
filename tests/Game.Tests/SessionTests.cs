using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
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
        /// <summary>
        /// Paths in the scene tree that click, text and until lines name. Each ends in a slash so
        /// that an element name can be appended.
        /// </summary>
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Account = "Canvas/LayerWindow/AccountPanel(Clone)/";
        const string Email = "Canvas/LayerWindow/RegisterEmailPanel(Clone)/registerObj/";

        static GameServer Server(string data, TextWriter log = null)
        {
            return new GameServer(Port, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = log ?? TextWriter.Null };
        }

        /// <summary>
        /// Rereads accounts.json on each call, so it shows whatever the server wrote last. The
        /// first account is taken because every test here seeds just one.
        /// </summary>
        static JsonNode Stored(string data)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0];
        }

        /// <summary>
        /// Puts AccountTests.TypedLogin in front of the given lines, so the extra lines run once
        /// the login is typed.
        /// </summary>
        static string[] LoggedIn(params string[] more) { return AccountTests.TypedLogin.Concat(more).ToArray(); }

        /// <summary>The host fed line by line, for jobs where the server stand-in changes between the lines.</summary>
        sealed class LiveHost : IDisposable
        {
            /// <summary>
            /// The host process, started once and fed through its redirected standard input until
            /// Dispose.
            /// </summary>
            readonly System.Diagnostics.Process _p;
            /// <summary>
            /// Collects every line the host prints. It is filled on the process's event thread and
            /// read from the test thread, so both sides lock it.
            /// </summary>
            readonly StringBuilder _output = new StringBuilder();

            /// <summary>
            /// Starts UnityPlayer.dll under dotnet with --fast and the data folder. The build
            /// configuration is taken from the test's own output folder: for
            /// ".../bin/Debug/net10.0/" the trimmed path's parent is named "Debug", so the player
            /// is looked for under its own bin/Debug/net10.0.
            /// </summary>
            public LiveHost(string data)
            {
                string configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
                string player = Path.Combine(Host.Root, "stubs", "UnityPlayer", "bin", configuration, "net10.0", "UnityPlayer.dll");
                _p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + player + "\" --fast --data \"" + data + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                });
                // At the end of the stream e.Data is null, and AppendLine then adds only a line
                // break.
                _p.OutputDataReceived += (o, e) => { lock (_output) _output.AppendLine(e.Data); };
                _p.BeginOutputReadLine();
            }

            /// <summary>
            /// Returns a snapshot of all output so far. WaitFor calls it again on each poll, so it
            /// sees new lines as they arrive.
            /// </summary>
            public string Output { get { lock (_output) return _output.ToString(); } }

            /// <summary>
            /// Each line goes to the host's input as one command, in the given order.
            /// </summary>
            public void Send(params string[] lines) { foreach (string line in lines) _p.StandardInput.WriteLine(line); }

            /// <summary>
            /// Asks the host to quit, allows it a minute and otherwise kills its whole process
            /// tree. The last WaitForExit has no timeout, so it also waits until the redirected
            /// output events are handled, and Output is complete after Dispose.
            /// </summary>
            public void Dispose()
            {
                Send("quit");
                if (!_p.WaitForExit(60000)) _p.Kill(true);
                _p.WaitForExit();
            }
        }

        /// <summary>Waits until the text holds the part, at most a minute.</summary>
        static void WaitFor(Func<string> text, string part)
        {
            // Polls at most 600 times at 100 ms, which is about 60 seconds. If the text never
            // shows the part, the Assert.Contains below fails and shows the text.
            for (int i = 0; i < 600 && !text().Contains(part); i++) Thread.Sleep(100);
            Assert.Contains(part, text());
        }

        [Fact]
        public void BindingAnEmailInTheAccountViewKeepsItAndShowsItMasked()
        {
            // The email is bound in two host runs because the code only exists on the server after
            // the first run has requested it.
            string data = AccountTests.Seed("Runner");
            GameServer server = Server(data);
            server.Start();
            try
            {
                // Opens the account view's email binding and types the address. Both runs use
                // these lines, so each run reaches the same fields.
                string[] open = { "click " + Main + "RoleInfoBtn", "click " + Account + "accountToggle", "click " + Account + "accountView/emailBtn",
                    "text " + Email + "UserText ann@mail.com" };
                // The first run ends once ReceiveCodeText appears, which is after the code request
                // has been answered.
                Host.Run(data, LoggedIn(open).Concat(new[] { "click " + Email + "CodeBtn", "until Canvas/LayerWindow/RegisterEmailPanel(Clone)/ReceiveCodeText" }).ToArray());
                // Reads the code from the running server for the address the first run typed.
                string code = server.GetVerificationCode("ann@mail.com");
                // The second run types no login. It waits for the main screen's RoleInfoBtn and
                // then reopens the panel to type the code and the password twice.
                string output = Host.Run(data, new[] { "until " + Main + "RoleInfoBtn" }.Concat(open).Concat(new[] { "text " + Email + "CodeText " + code, "text " + Email + "PasswordText secret1",
                    "text " + Email + "ConfirmText secret1", "click " + Email + "ConfirmBtn", "until Canvas/LayerWindow/RegisterEmailPanel(Clone)/bindSuccess", "screen" }).ToArray());
                Assert.Equal("ann@mail.com", (string)Stored(data)["email"]);
                Assert.Contains("emailText: a****n@mail.com", output);
                // The seeded phone stays bound and is masked as its first three and last four
                // digits.
                Assert.Contains("phoneText: 138****8000", output);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void BindingAPhoneShowsTheBoundViewOnlyAfterTheBind()
        {
            const string Number = "13800138009", Phone = "Canvas/LayerWindow/RegisterPhonePanel(Clone)/registerObj/";
            string data = AccountTests.Seed("Runner");
            // the account logs in by its name and has no phone number bound
            string file = Path.Combine(data, "server", "accounts.json");
            // Clears the phone in the stored account before the server starts, so that the server
            // loads the account without one.
            JsonNode store = JsonNode.Parse(File.ReadAllText(file));
            store["accounts"][0]["phone"] = null;
            File.WriteAllText(file, store.ToJsonString());
            GameServer server = Server(data);
            server.Start();
            try
            {
                // Command 10016 is sent straight to the server with no session to request a code
                // for the number, so GetVerificationCode has a code when the host types it.
                server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"" + Number + "\"}}", null);
                // The first "screen" runs once ConfirmBtn is up, before any input. The second runs
                // after bindSuccess appears.
                string output = Host.Run(data, LoggedIn("click " + Main + "RoleInfoBtn", "click " + Account + "accountToggle", "click " + Account + "accountView/phoneBtn",
                    "until " + Phone + "ConfirmBtn", "screen", "text " + Phone + "UserText " + Number, "text " + Phone + "CodeText " + server.GetVerificationCode(Number),
                    "text " + Phone + "PasswordText secret1", "text " + Phone + "ConfirmText secret1", "click " + Phone + "ConfirmBtn",
                    "until Canvas/LayerWindow/RegisterPhonePanel(Clone)/bindSuccess", "screen"));
                // screens[1] is the panel before the bind and screens[2] after it. The six spaces
                // of indentation set the depth at which bindSuccess is looked for.
                string[] screens = output.Split("Canvas\n");
                Assert.DoesNotContain("\n      bindSuccess", screens[1]);
                Assert.Contains("\n      bindSuccess", screens[2]);
                Assert.Equal(Number, (string)Stored(data)["phone"]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void QQAndWeChatLoginAreRefusedByTheSignInServiceAndNoLoginIsSent()
        {
            // No server is started and the folder is new. Both third-party logins must fail on
            // their own and leave the login panel open.
            string output = Host.Run(Host.NewDataFolder(), "until " + Login + "LoginBtn", "click " + Login + "qqLoginBtn",
                "click " + Login + "weChatLoginBtn", "wait 10", "screen");
            Assert.Contains("QQ >>> onError = -1", output);
            Assert.Contains("WeiXin >>> onError = -1", output);
            // No login command is sent: the host prints "cmd 10000" when it sends one.
            Assert.DoesNotContain("cmd 10000", output);
            Assert.Contains("    LoginPanel(Clone)", output);
        }

        [Fact]
        public void WithoutTheTermsAgreedNoLoginIsSentAndTheChoiceIsKept()
        {
            string data = AccountTests.Seed("Runner");
            // Clicking the agreement toggle once leaves the terms unticked, so the login click
            // must stop at the prompt.
            string output = Host.Run(data, "until " + Login + "LoginBtn", "click " + Login + "userAgreementToggle",
                "text " + Login + "UserName 13800138000", "text " + Login + "Password secret1", "click " + Login + "LoginBtn", "wait 60", "screen");
            Assert.Contains("Message: 请勾选下方的服务协议，即可登录游戏", output);
            Assert.DoesNotContain("cmd 10000", output);
            // The unticked choice is written to the player prefs as 0.
            Assert.Contains("\"UserPrivacyAgreement\":0", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        }

        [Fact]
        public void ALostSessionLogsInAgainAndTheNextEditReachesTheServer()
        {
            string data = AccountTests.Seed("Runner");
            var log = new StringWriter();
            // This first server keeps no log. Only the restarted server's log is searched below.
            GameServer server = Server(data);
            server.Start();
            const string Sign = "Canvas/LayerTop/ModifySignPanel(Clone)/";
            try
            {
                using (var host = new LiveHost(data))
                {
                    // Logs in and waits until the main screen shows the role name, so a session
                    // exists before the restart.
                    host.Send(LoggedIn("wait 300", "screen"));
                    WaitFor(() => host.Output, "RoleNameText: Runner");
                    // A restart of the server stand-in ends every session.
                    server.Stop();
                    // The server writes its log from its own threads while WaitFor reads it, so
                    // the StringWriter is wrapped in a synchronized writer. The variable now holds
                    // the new server, so the finally block stops the one that is running.
                    server = Server(data, TextWriter.Synchronized(log));
                    server.Start();
                    // The signature edit: open the form, type the text, confirm.
                    string[] edit = { "click " + Account + "profileView/signView/modifySignBtn", "text " + Sign + "input Hello", "click " + Sign + "confirmButton" };
                    // The first attempt carries the old session. The new server refuses it, and
                    // the host then logs in again.
                    host.Send(new[] { "click " + Main + "RoleInfoBtn" }.Concat(edit).ToArray());
                    WaitFor(() => log.ToString(), "cmd 10000 Login");
                    // After the new login the edit is sent a second time without reopening the
                    // account panel, and this time it must reach the server.
                    host.Send(edit);
                    WaitFor(() => log.ToString(), "{\"desc\":\"Hello\"} -> ok");
                }
                // Checks the order in the log: the -10004 refusal, then a successful login, then a
                // successful UpdatePlayerData. Because "." does not match a line break, "(.|\n)*"
                // is used to span lines.
                Assert.Matches(" -> -10004(.|\n)*cmd 10000 Login .* -> ok(.|\n)*cmd 10003 UpdatePlayerData .* -> ok", log.ToString());
                Assert.Equal("Hello", (string)Stored(data)["roles"]["desc"]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AServerDownNoticeBlocksTheLoginScreenAndConfirmingQuits()
        {
            const string Notice = "Canvas/LayerTop/ServerNoticePanel(Clone)/";
            string data = Host.NewDataFolder();
            // A type-2 notice is written under the key "2" before the host starts, so it is there
            // on the first load.
            Directory.CreateDirectory(Path.Combine(data, "server"));
            File.WriteAllText(Path.Combine(data, "server", "notices.json"), "{\"2\":[{\"id\":1,\"title\":\"Maintenance\","
                + "\"content\":\"<p>The servers are down</p><p><br>until noon</p>\",\"language\":0,\"type\":2,\"sort\":0}]}");
            // While the notice is up, the guest login is clicked and a number is typed. Neither
            // may get through, and confirming the notice quits the host.
            string output = Host.Run(data, "until " + Login + "GuestLoginBtn", "until " + Notice + "confirmBtn", "click " + Login + "GuestLoginBtn",
                "text " + Login + "UserName 13800138000", "wait 60", "screen", "click " + Notice + "confirmBtn", "screen");
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("title: Maintenance", screens[1]);
            // The paragraphs and the line break of the content are shown as single spaces.
            Assert.Contains("text: The servers are down until noon", screens[1]);
            Assert.DoesNotContain("StartGamePanel", screens[1]);
            Assert.DoesNotContain("13800138000", screens[1]);
            // Only one screen dump was printed: the "screen" after the confirm never ran, because
            // the host had quit.
            Assert.Equal(2, screens.Length);
        }

        [Fact]
        public void ACreatedLevelIsReportedToTheAnalytics()
        {
            string data = AccountTests.Seed("Maker");
            Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).ToArray());
            // Assert.Single fails unless exactly one log line reports the level creation.
            string report = Assert.Single(File.ReadAllLines(Path.Combine(data, "server", "analysis.log")), r => r.Contains("oper=creategame"));
            Assert.Contains("accId=10000001", report);
            Assert.Contains("gameId=0", report);
        }

        [Fact]
        public void AMenuButtonsFirstClickIsReportedToTheAnalyticsOnce()
        {
            const string Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/";
            string data = AccountTests.Seed("Runner");
            // The Adventure button is clicked twice, with the panel closed between the clicks, so
            // a second report would show up here.
            string output = Host.Run(data, LoggedIn("click " + Main + "AdventureBtn", "until " + Adventure + "closeBtn", "click " + Adventure + "closeBtn",
                "until " + Main + "AdventureBtn", "click " + Main + "AdventureBtn", "until " + Adventure + "closeBtn"));
            // Only the first click is logged: exactly one log_main_click line, and it is for step
            // 1.
            string report = Assert.Single(File.ReadAllLines(Path.Combine(data, "server", "analysis.log")), r => r.Contains("log_main_click"));
            Assert.Contains("\"step\":1", report);
            Assert.Contains("\"accId\":10000001", report);
            // The prefs hold a key made of the account id and the step, set to 1 after the first
            // click.
            Assert.Contains("\"MainPanelClick_10000001_1\":1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheStartReportsItsFirstStepAndThenTheLoadedInterfaceToTheAnalytics()
        {
            string data = Host.NewDataFolder();
            string output = Host.Run(data, "until " + Login + "LoginBtn");
            // Parses each analysis line as JSON, keeps the log_startup reports and turns each into
            // "step platform", keeping the order in which they were written.
            string[] steps = File.ReadAllLines(Path.Combine(data, "server", "analysis.log")).Select(r => JsonNode.Parse(r)["report"])
                .Where(r => (string)r["operId"] == "log_startup").Select(r => (int)r["step"] + " " + (string)r["platform"]).ToArray();
            // Step 0 must come before step 5, and nothing else may be reported.
            Assert.Equal(new[] { "0 android", "5 android" }, steps);
            Assert.DoesNotContain("Send Analysis >>> Error", output);
        }

        [Fact]
        public void ALoggedInPlayerSendsAHeartbeatEvery400Seconds()
        {
            // Frames of a third of a second: 1300 frames are some 433 seconds.
            string output = Host.RunWith("--step 0.333", AccountTests.Seed("Runner"), "until " + Login + "LoginBtn", "text " + Login + "UserName 13800138000",
                "text " + Login + "Password secret1", "click " + Login + "LoginBtn", "until " + Main + "RoleNameText", "wait 1300");
            // 433 seconds hold one 400-second interval but not two, so exactly one heartbeat is
            // expected.
            Assert.Single(Regex.Matches(output, "cmd 10015 HeartSync \\{\\} -> ok"));
        }

        [Fact]
        public void ASendLostWithTheServerPromptsAndItsRetryReachesTheServerOnceItIsBack()
        {
            string data = AccountTests.Seed("Runner");
            var log = new StringWriter();
            GameServer server = Server(data, TextWriter.Synchronized(log));
            server.Start();
            try
            {
                using (var host = new LiveHost(data))
                {
                    // Logs in and waits for the role name before the server is taken away.
                    host.Send(LoggedIn("wait 300", "screen"));
                    WaitFor(() => host.Output, "RoleNameText: Runner");
                    // With the server stopped, the mail click's request fails, and the host must
                    // show the retry prompt instead of the mail list.
                    server.Stop();
                    host.Send("click " + Main + "MailBtn", "wait 120", "screen");
                    WaitFor(() => host.Output, "Message: 网络连接出错,点击确定重试，点击取消退出等待面板");
                    // Remembers the log length, so that only lines written after the restart are
                    // searched.
                    int before = log.ToString().Length;
                    // The same server object is started again, on the same port and the same
                    // folder.
                    server.Start();
                    // The alert's OK button retries the request, and the MailList command must now
                    // get an ok.
                    host.Send("click Canvas/LayerAlert/Alert(Clone)/OkBtn");
                    WaitFor(() => log.ToString().Substring(before), "cmd 10901 MailList {} -> ok");
                }
            }
            finally { server.Stop(); }
        }
    }
}
