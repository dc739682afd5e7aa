/*
 * Checks that the started add-in adds its Options and Kleopatra buttons under the Tools menu. It
 * then sends a mail with neither sign nor encrypt chosen and expects the body and the attachment
 * to go out unchanged, with no `.gpg` file.
 */
using System.IO;
using Microsoft.Office.Core;
using OutlookHost;
using Xunit;

namespace ExGPG.Tests
{
    [Collection("AddIn")]
    public class StartTests
    {
        private readonly AddInFixture _fixture;

        public StartTests(AddInFixture fixture)
        {
            _fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void StartedAddInHasItsMenuAndSendsUnmarkedMailUnchanged()
        {
            // The cast fails if Tools is not a popup menu.
            var tools = (CommandBarPopup)Host.Application.ActiveExplorer().CommandBars["Menu Bar"].Controls["Tools"];
            Assert.IsType<CommandBarButton>(tools.Controls["ExGPG Options"]);
            Assert.IsType<CommandBarButton>(tools.Controls["Kleopatra"]);

            var path = _fixture.WriteMail("bob@example.org", "Plain words.\n", "note.txt", "data");
            var sent = Host.Send(MailFile.Read(path), false, false);

            Assert.Equal("Plain words.\n", AddInFixture.SentBody(sent));
            Assert.Equal("data", File.ReadAllText(Path.Combine(Path.GetDirectoryName(sent), "note.txt")));
            // Without signing, no signed `.gpg` copy of the attachment may be added.
            Assert.DoesNotContain(Directory.GetFiles(Path.GetDirectoryName(sent)), f => f.EndsWith(".gpg"));
        }
    }
}
