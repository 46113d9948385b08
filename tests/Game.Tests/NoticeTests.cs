/*
 * Drives the main screen through the host with a scripted step list, then checks the combined
 * output: the contact panel's link and copy buttons, and the feedback panel refusing a malformed
 * address before it opens mail.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Contact and feedback from the main screen, through the host.</summary>
    [Collection("Player")]
    public class NoticeTests
    {
        /// <summary>
        /// Path prefixes of the panels' clones; each step appends a child name to address one
        /// control.
        /// </summary>
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Alert = "Canvas/LayerAlert/Alert(Clone)/";
        const string Contact = "Canvas/LayerWindow/ContactPanel(Clone)/", Feedback = "Canvas/LayerWindow/MobileFeedbackPanel(Clone)/";

        [Fact]
        public void ContactOpensTheLinkAndCopiesTheNumberAndFeedbackChecksTheAddressBeforeOpeningMail()
        {
            string output = Host.Run(ShopTests.Seed(0, 0), ShopTests.LogIn("click " + Main + "qqGroup", "until " + Contact + "link",
                "click " + Contact + "link", "click " + Contact + "copyBtn", "click " + Contact + "close",
                "click " + Main + "FeedbackBtn", "until " + Feedback + "submitBtn", "text " + Feedback + "respondentInputField ann-at-mail",
                "text " + Feedback + "contextInputField Great game", "click " + Feedback + "submitBtn", "screen", "click " + Alert + "OkBtn",
                "text " + Feedback + "respondentInputField ann@mail.com", "click " + Feedback + "submitBtn", "screen"));
            // Each "screen" step prints a dump that begins with "Canvas", so screens[1] follows
            // the rejected submit and screens[2] the accepted one.
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("OpenURL: https://community.example/join", output);
            Assert.Contains("clipboard: 100000000", output);
            Assert.Contains("Message: Please enter a valid e-mail address", screens[1]);
            // Splitting gives one more part than there are matches, so skipping the first part
            // leaves exactly one: the rejected address never opened mail.
            Assert.Single(output.Split("OpenURL: mailto:").Skip(1));
            // The mail link comes after the warning and carries the accepted address in its
            // subject, with @ written as %40.
            Assert.True(output.IndexOf("OpenURL: mailto:from_user@feedback.example?subject=ann%40mail.com") > output.IndexOf("valid e-mail address"));
            Assert.Contains("Message: Thank you for your feedback", screens[2]);
        }
    }
}
