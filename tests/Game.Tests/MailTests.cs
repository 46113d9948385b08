/*
 * Checks the mailbox against mail.json in the seeded server folder. The test writes two mails for
 * the account, opens, claims, reads and deletes through Host.Run, and then compares the screen
 * dumps with the stored balances and the server file.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mailbox from the main screen, through the host and the server stand-in's mail.json.</summary>
    [Collection("Player")]
    public class MailTests
    {
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Mail = "Canvas/LayerWindow/MailPanel(Clone)/";
        const string First = Mail + "NoEmptyTrans/list/item(Clone)";

        [Fact]
        public void MailIsClaimedReadAndDeletedAndTheBadgeFollows()
        {
            // The seeded coin and diamond balances of 10 and 5, plus the gift's 50 and 3, give the
            // 60 and 8 asserted below.
            string data = ShopTests.Seed(10, 5);
            File.WriteAllText(Path.Combine(data, "server", "mail.json"), "{\"10000001\": ["
                + "{\"Id\": 2, \"Title\": \"Gift\", \"Message\": \"Coins for you\", \"PropIdStrs\": \"600001:50,600002:3\", \"CreateTime\": 1765000000000, \"ExpireAt\": 4102444800000, \"Status\": 0},"
                + "{\"Id\": 1, \"Title\": \"Welcome\", \"Message\": \"Hello runner\", \"PropIdStrs\": \"\", \"CreateTime\": 1765000000000, \"ExpireAt\": 4102444800000, \"Status\": 0}]}");
            string output = Host.Run(data, ShopTests.LogIn("wait 30", "screen", "click " + Main + "MailBtn", "until " + First, "wait 5", "click " + First,
                "click " + Mail + "NoEmptyTrans/GetRewardBtn", "until " + Mail + "ShowView/Root/item(Clone)", "wait 5", "screen",
                "click " + First, "wait 30", "screen", "click " + Mail + "NoEmptyTrans/DeleteBtn", "wait 30", "click " + Mail + "CloseBtn", "wait 30", "screen"));
            // Dump 1 is the main screen before opening mail. Dump 2 follows the claim, dump 3
            // follows opening the first row again, and dump 4 is the main screen after closing.
            string[] screens = output.Split("Canvas\n");
            // Unread mail shows the new-mail badge on the main screen.
            Assert.Contains("mailNewIcon", screens[1]);
            Assert.Contains("coinText: 60", screens[2]);
            Assert.Contains("diamonText: 8", screens[2]);
            Assert.Contains("NameText: Coins  X50", screens[2]);
            // After the claim, the first row opens the Welcome mail.
            Assert.Contains("MailContent: Hello runner", screens[3]);
            Assert.DoesNotContain("mailNewIcon", screens[4]);
            Assert.Equal(60, (int)ShopTests.Stored(data)["money"]);
            Assert.Equal(8, (int)ShopTests.Stored(data)["cash"]);
            // By the end no mail entry is left in the server file.
            Assert.DoesNotContain("Title", File.ReadAllText(Path.Combine(data, "server", "mail.json")));
        }
    }
}
