using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>The account jobs from the login screen, each through the host and the game's server stand-in.</summary>
    [Collection("Player")]
    public class AccountTests
    {
        /// <summary>The host's server port (Port).</summary>
        const int Port = 18090;
        /// <summary>
        /// Start waits until the login button exists, so every script begins on a ready login
        /// screen. Reply is a fixed wait for steps that change nothing visible. These constants can
        /// use Login, which is declared on the next line, because constants are resolved at compile
        /// time whatever their order.
        /// </summary>
        const string Start = "until " + Login + "LoginBtn", Reply = "wait 2000", Number = "13800138000";
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        const string Phone = "Canvas/LayerWindow/RegisterPhonePanel(Clone)/registerObj/";
        const string Email = "Canvas/LayerWindow/RegisterEmailPanel(Clone)/registerObj/";
        const string Nick = "Canvas/LayerWindow/NickNamePanel(Clone)/", Profile = "Canvas/LayerWindow/AccountPanel(Clone)/profileView/";

        /// <summary>
        /// The folder of server assets under the host's root, handed to every GameServer as its
        /// second folder.
        /// </summary>
        static string Files { get { return Path.Combine(Host.Root, "Assets", "Server"); } }

        /// <summary>The server stand-in on the data folder's store (the one the host's own server reads).</summary>
        static GameServer Server(string data, int port = 0)
        {
            // The store lives under data/server, which is where Stored and Seed read
            // accounts.json. Log is silenced. Callers that only use HandleCommand keep the default
            // port and never call Start.
            return new GameServer(port, Path.Combine(data, "server"), Files) { Log = TextWriter.Null };
        }

        /// <summary>The stored account named so.</summary>
        static JsonNode Stored(string data, string accName)
        {
            // The file is read again on every call, so the result reflects whatever the host's run
            // last wrote.
            JsonNode store = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")));
            // Yields null when no account has that accName, so a missing account surfaces as a
            // NullReferenceException at the caller's indexer. Phone and email accounts are looked
            // up by the number or the address itself.
            return store["accounts"].AsArray().FirstOrDefault(a => (string)a["accName"] == accName);
        }

        /// <summary>Registers a phone account on the store, names it and gives it coins and diamonds.</summary>
        internal static string Seed(string nickName = null, int money = 0, int cash = 0)
        {
            // Each seed gets a fresh data folder, so the store holds exactly this one account and
            // index 0 below is that account.
            string data = Host.NewDataFolder();
            GameServer server = Server(data);
            // The first command sends the phone number; only after it does GetVerificationCode
            // return a code for the second command, which carries the password.
            server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"" + Number + "\"}}", null);
            server.HandleCommand("{\"cmd\":10001,\"message\":{\"type\":2,\"phone\":\"" + Number + "\",\"password\":\"secret1\",\"code\":\""
                + server.GetVerificationCode(Number) + "\"}}", null);
            // The third command logs in. Its reply carries the jsessionid that the nickname
            // command needs as its second argument.
            string login = server.HandleCommand("{\"cmd\":10000,\"message\":{\"type\":5,\"phone\":\"" + Number + "\",\"password\":\"secret1\"}}", null);
            // Without a nickname the account stays unnamed, so the next login lands on the
            // nickname panel; FirstLoginAsksForANicknameAndTheServerKeepsIt relies on this.
            if (nickName != null)
                server.HandleCommand("{\"cmd\":10003,\"message\":{\"nickName\":\"" + nickName + "\"}}", (string)JsonNode.Parse(login)["message"]["jsessionid"]);
            string file = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(file));
            // Currencies are patched straight into the file rather than sent as commands: money
            // becomes the coins and cash the diamonds. For example Seed("Runner", 120, 30) later
            // shows coinText 120 and diamonText 30.
            store["accounts"][0]["money"] = money;
            store["accounts"][0]["cash"] = cash;
            File.WriteAllText(file, store.ToJsonString());
            return data;
        }

        /// <summary>The wait for the views not preloaded: they load one a fixed tick, two a frame at the player's 120 Hz, from the
        /// login screen on, so the 79 of them are there 40 frames after it; the main screen comes later, and 60 frames after it
        /// leave room for views added to the table.</summary>
        internal const string Views = "wait 60";

        /// <summary>The seeded account's login typed in; then the main screen of a named account, with all views loaded.</summary>
        internal static readonly string[] TypedLogin = { Start, "text " + Login + "UserName " + Number, "text " + Login + "Password secret1", "click " + Login + "LoginBtn", "until " + Main + "RoleNameText", Views };

        /// <summary>
        /// Builds a new array, leaving first untouched, so the shared static TypedLogin can be
        /// extended by many tests.
        /// </summary>
        static string[] Then(string[] first, params string[] more) { return first.Concat(more).ToArray(); }

        // ---- register ---------------------------------------------------------------------------------------------

        [Fact]
        public void PhoneRegistrationGetsACodeCreatesTheAccountAndLogsIn()
        {
            // A fresh folder with no account; the server is started on Port because the host
            // reaches it over the network here.
            string data = Host.NewDataFolder();
            GameServer server = Server(data, Port);
            server.Start();
            try
            {
                Host.Run(data, Start, "click " + Login + "RegisterBtn", "text " + Phone + "UserText " + Number, "click " + Phone + "CodeBtn", "until Canvas/LayerWindow/RegisterPhonePanel(Clone)/ReceiveCodeText");
                string code = server.GetVerificationCode(Number);
                Assert.NotNull(code);
                // A second run on the same folder repeats the panel steps. It first confirms with
                // secret2 and dumps the screen, then waits and retries with a matching
                // confirmation until the nickname panel opens.
                string output = Host.Run(data, Start, "click " + Login + "RegisterBtn", "text " + Phone + "UserText " + Number,
                    "text " + Phone + "CodeText " + code, "text " + Phone + "PasswordText secret1", "text " + Phone + "ConfirmText secret2", "click " + Phone + "ConfirmBtn", "wait 30", "screen",
                    "wait 120", "text " + Phone + "PasswordText secret1", "text " + Phone + "ConfirmText secret1", "click " + Phone + "ConfirmBtn", "until " + Nick + "inputField", "screen");
                // A confirmation that differs is refused before anything is sent.
                Assert.Contains("InfoText: The passwords differ", output.Split("Canvas\n")[1]);
                // The account key is the phone number, and its phone field must match.
                Assert.Equal(Number, (string)Stored(data, Number)["phone"]);
                // The new account has no nickname, so a successful login shows the nickname panel.
                Assert.Contains("    NickNamePanel(Clone)", output);
                Assert.DoesNotContain("Exception", output);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EmailRegistrationFromTheEmailLoginGetsACodeCreatesTheAccountAndLogsInByEmail()
        {
            string data = Host.NewDataFolder();
            GameServer server = Server(data, Port);
            server.Start();
            try
            {
                // The shared prefix goes from email login to register and switches the phone panel
                // to the email panel before typing the address. Both runs begin with it.
                string[] open = { Start, "click " + Login + "emailLoginBtn", "click " + Login + "RegisterBtn", "click " + Phone + "SwitchBtn", "text " + Email + "UserText ann@mail.com" };
                Host.Run(data, Then(open, "click " + Email + "CodeBtn", "until Canvas/LayerWindow/RegisterEmailPanel(Clone)/ReceiveCodeText"));
                string code = server.GetVerificationCode("ann@mail.com");
                Assert.NotNull(code);
                string output = Host.Run(data, Then(open, "text " + Email + "CodeText " + code, "text " + Email + "PasswordText secret2",
                    "text " + Email + "ConfirmText secret2", "click " + Email + "ConfirmBtn", "until " + Nick + "inputField", "screen"));
                Assert.Equal("ann@mail.com", (string)Stored(data, "ann@mail.com")["email"]);
                Assert.Contains("    NickNamePanel(Clone)", output);
                // After this route the saved player prefs must carry lastType 6.
                Assert.Contains("\"lastType\":6", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
            }
            finally { server.Stop(); }
        }

        // ---- log in -----------------------------------------------------------------------------------------------

        [Fact]
        public void LoginShowsTheMainScreenWithTheNicknameAndCurrenciesOfTheReply()
        {
            // Seeded with nickname Runner, 120 coins and 30 diamonds, then logged in by typing;
            // the dump must show these three values from the server's reply.
            string output = Host.Run(Seed("Runner", 120, 30), Then(TypedLogin, "screen"));
            Assert.Contains("    StartGamePanel(Clone)", output);
            Assert.Contains("RoleNameText: Runner", output);
            Assert.Contains("coinText: 120", output);
            Assert.Contains("diamonText: 30", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void LoginRefusesAnEmptyFieldItselfAndShowsTheServersErrorForAWrongPassword()
        {
            // The first click has no password typed, so the first dump shows the local alert. The
            // alert is then dismissed, a wrong password is typed, and the script waits for the
            // server's alert before the second dump.
            string output = Host.Run(Seed("Runner"), Start, "text " + Login + "UserName " + Number, "click " + Login + "LoginBtn", "screen",
                "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "text " + Login + "Password wrong1", "click " + Login + "LoginBtn", "until Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "screen");
            // screens[1] is the empty-field alert and screens[2] the wrong-password alert.
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Message: The account or the password is empty", screens[1]);
            Assert.Contains("userPlaceholder: Phone number", screens[1]);
            Assert.Contains("Message: Wrong password", screens[2]);
            Assert.DoesNotContain("StartGamePanel", output);
        }

        [Fact]
        public void FirstLoginAsksForANicknameAndTheServerKeepsIt()
        {
            // An unnamed account, so the first login must ask for a nickname.
            string data = Seed();
            // SkipLast(2) drops TypedLogin's wait for the main screen and the Views wait, because
            // this account first stops on the nickname panel; "comfirm" is the button's name as
            // the panel has it.
            string output = Host.Run(data, Then(TypedLogin.SkipLast(2).ToArray(), "until " + Nick + "inputField", "text " + Nick + "inputField Jumper", "click " + Nick + "comfirm", "until " + Main + "RoleNameText", "screen"));
            Assert.Contains("RoleNameText: Jumper", output);
            // The chosen name must reach the stored account's roles.
            Assert.Equal("Jumper", (string)Stored(data, Number)["roles"]["nickName"]);
        }

        [Fact]
        public void TheNextStartLogsInByItself()
        {
            // The first run logs in by typing, leaving whatever the host keeps in the data folder.
            string data = Seed("Runner");
            Host.Run(data, TypedLogin);
            // The second run types nothing and only waits for the main screen, so reaching it
            // proves the stored login was reused.
            string output = Host.Run(data, "until " + Main + "RoleNameText", "screen");
            Assert.Contains("RoleNameText: Runner", output);
            Assert.DoesNotContain("LoginPanel(Clone)", output);
        }

        [Fact]
        public void GuestLoginShowsTheMainScreen()
        {
            // A fresh folder with no seeded account; the guest button alone must lead to the main
            // screen.
            string output = Host.Run(Host.NewDataFolder(), Start, "click " + Login + "GuestLoginBtn", "until " + Main + "RoleNameText", Views, "screen");
            Assert.Contains("    StartGamePanel(Clone)", output);
            Assert.DoesNotContain("Exception", output);
        }

        // ---- profile and log out ----------------------------------------------------------------------------------

        [Fact]
        public void NameSignatureAndPortraitEditsReachTheServer()
        {
            // Each edit waits until the profile text shows the new value. The portrait has nothing
            // visible to wait for, so it is followed by the fixed Reply wait before the dump.
            string data = Seed("Runner");
            string output = Host.Run(data, Then(TypedLogin, "click " + Main + "RoleInfoBtn",
                "click " + Profile + "modifyNameBtn", "text Canvas/LayerTop/ModifyNamePanel(Clone)/input Swift",
                "click Canvas/LayerTop/ModifyNamePanel(Clone)/confirmButton", "until " + Profile + "nameText: Swift",
                "click " + Profile + "signView/modifySignBtn", "text Canvas/LayerTop/ModifySignPanel(Clone)/input Hello there",
                "click Canvas/LayerTop/ModifySignPanel(Clone)/confirmButton", "until " + Profile + "signView/signText: Hello there",
                "click " + Profile + "icon", "click " + Profile + "portraitSelect/itemRoot/2", "click " + Profile + "portraitSelect/confirmBtn", Reply, "screen"));
            JsonNode roles = Stored(data, Number)["roles"];
            Assert.Equal("Swift", (string)roles["nickName"]);
            Assert.Equal("Hello there", (string)roles["desc"]);
            // Picking item 2 of the portrait list is stored as icon "2".
            Assert.Equal("2", (string)roles["icon"]);
            Assert.Contains("nameText: Swift", output);
            Assert.Contains("signText: Hello there", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void LogoutShowsTheLoginScreenAndTheNextStartStaysThere()
        {
            string data = Seed("Runner");
            // Logout goes through the account toggle on the account panel; only the last dump is
            // checked for the login screen.
            string output = Host.Run(data, Then(TypedLogin, "click " + Main + "RoleInfoBtn", "click Canvas/LayerWindow/AccountPanel(Clone)/accountToggle",
                "click Canvas/LayerWindow/AccountPanel(Clone)/accountView/logoutBtn", "screen"));
            Assert.Contains("    LoginPanel(Clone)", output.Split("Canvas\n").Last());
            // A new run on the same folder must stay on the login screen rather than log in again
            // as TheNextStartLogsInByItself does.
            output = Host.Run(data, Start, "screen");
            Assert.Contains("    LoginPanel(Clone)", output);
            Assert.DoesNotContain("StartGamePanel", output);
        }
    }
}
