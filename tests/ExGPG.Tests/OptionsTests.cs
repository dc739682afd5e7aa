/*
 * Drives the add-in's options dialog and its Tools menu commands through the simulated host, then
 * checks what was saved. Each test that opens the dialog hands `Dialogs` a callback that receives
 * the form when the menu command shows it. The callback reads the controls, sets them, and clicks
 * OK or Cancel. The `Host.Menu` call sits inside the `using` block, so the callback is in place
 * before the dialog appears. Afterwards the tests check the settings, the static
 * `GpgFunctions.GpgPath` and the messages gathered by the fixture.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExGPG.Utility;
using OutlookHost;
using Xunit;

namespace ExGPG.Tests
{
    /// <summary>
    /// Every test class in the same xUnit collection runs one at a time, which these tests need
    /// because they share the fixture, the static settings and the host.
    /// </summary>
    [Collection("AddIn")]
    public class OptionsTests
    {
        private readonly AddInFixture _fixture;

        public OptionsTests(AddInFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance for each test, so the fixture is reset before every test
            // method.
            fixture.Reset();
        }

        /// <summary>
        /// Returns a folder under the fixture's work area; `CreateDirectory` does nothing when the
        /// folder exists, so asking twice for the same name gives the same folder back.
        /// </summary>
        private string Folder(string name)
        {
            var folder = Path.Combine(_fixture.Work, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void OptionsListOwnKeysAndSaveFolderKeyAndDefaults()
        {
            var folder = Folder("gnupg");
            // Links the stub gpg2.exe into the folder so it looks like a GnuPG folder; `-f`
            // replaces an earlier link, and waiting for exit makes sure the link exists before the
            // dialog opens.
            Process.Start("ln", "-sf \"" + Path.Combine(_fixture.Root, "stubs", "gpg4win", "gpg2.exe") + "\" \"" + folder + "\"").WaitForExit();
            // Cleared so that the key id checked at the end can only come from the dialog's
            // selection.
            ExGpgSettings.Default.UserKeyId = "";
            string[] listed = null;
            // Alice's home is opened to 755 while the dialog lists keys and put back to 700 once
            // the menu call returns.
            Process.Start("chmod", "755 \"" + _fixture.AliceHome + "\"").WaitForExit();

            using (new Dialogs(form =>
            {
                var dialog = (ExGPGOptionsDialog)form;
                // Captured before any control is changed, so the assertion sees the keys the
                // dialog offered when it opened.
                listed = dialog.cmbKey.Items.Cast<GpgKey>().Select(k => k.Id).ToArray();
                dialog.txtGpgPath.Text = folder;
                dialog.cmbKey.SelectedIndex = 0;
                dialog.chkSignDefault.Checked = true;
                dialog.chkEncryptDefault.Checked = true;
                Dialogs.Click(form, "OK");
            }))
                Host.Menu("ExGPG Options");
            Process.Start("chmod", "700 \"" + _fixture.AliceHome + "\"").WaitForExit();

            Assert.Equal(new[] { _fixture.AliceKeyId }, listed);
            // A new settings object is used rather than `Default`, so the values checked are the
            // ones the OK click stored.
            var saved = new ExGpgSettings();
            Assert.Equal(folder, saved.GpgPath);
            Assert.Equal(_fixture.AliceKeyId, saved.UserKeyId);
            Assert.True(saved.SignDefault && saved.EncryptDefault);
            Assert.Equal(folder, GpgFunctions.GpgPath);
        }

        [Fact]
        public void OptionsWithFolderLackingGpgListNoKeysAndCancelKeepsSettings()
        {
            var folder = Folder("empty");
            // Points both the stored setting and the static path at a folder holding no gpg
            // program.
            ExGpgSettings.Default.GpgPath = GpgFunctions.GpgPath = folder;
            // Starting at -1 tells "the callback never ran" apart from a combo box with zero
            // items.
            int listed = -1;

            using (new Dialogs(form =>
            {
                var dialog = (ExGPGOptionsDialog)form;
                listed = dialog.cmbKey.Items.Count;
                dialog.chkSignDefault.Checked = true;
                Dialogs.Click(form, "Cancel");
            }))
                Host.Menu("ExGPG Options");

            Assert.Equal(0, listed);
            Assert.Empty(_fixture.Messages);
            // The checkbox was ticked before Cancel, so a true value here would mean Cancel still
            // saved it.
            Assert.False(ExGpgSettings.Default.SignDefault);
        }

        [Fact]
        public void KleopatraStartsFromTheGnuPGFolderOrWarnsWhereItIsMissing()
        {
            var folder = Folder("kleopatra");
            var kleopatra = Path.Combine(folder, "kleopatra.exe");
            // Writes a shell script under the name kleopatra.exe that creates a `started` marker
            // file when run; `chmod +x` makes it runnable.
            File.WriteAllText(kleopatra, "#!/bin/sh\ntouch \"" + Path.Combine(folder, "started") + "\"\n");
            Process.Start("chmod", "+x \"" + kleopatra + "\"").WaitForExit();
            ExGpgSettings.Default.GpgPath = folder;

            Host.Menu("Kleopatra");
            // Polls up to 50 times 100 ms, about 5 seconds, because the menu command returns
            // without waiting for the program.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "started")); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(folder, "started")));
            Assert.Empty(_fixture.Messages);

            // Second half: a folder with no kleopatra.exe must give exactly one message and start
            // nothing.
            ExGpgSettings.Default.GpgPath = Folder("empty");
            Host.Menu("Kleopatra");
            Assert.Equal(new[] { "Kleopatra cannot be found." }, _fixture.Messages);
        }

        [Fact]
        public void ComposeTogglesStartFromTheDefaultsAndAClickUnmarks()
        {
            ExGpgSettings.Default.SignDefault = true;
            ExGpgSettings.Default.EncryptDefault = true;

            var both = MailFile.Read(_fixture.WriteMail("bob@example.org", "Words.\n"));
            // With both defaults on and no clicks, the ribbon starts with both toggles marked and
            // the mail is signed and encrypted.
            var sent = Host.Send(both, false, false);
            var ribbon = (SendRibbon)Host.Ribbons.Single();
            Assert.True(ribbon.signButton.Checked && ribbon.encryptButton.Checked);
            Assert.True(both.GetSign() && both.GetEncrypt());
            string status;
            // Bob decrypts what was sent, and gpg's status output must show Alice's signature.
            AddInFixture.Gpg(_fixture.BobHome, "--decrypt", AddInFixture.SentBody(sent), out status);
            Assert.Contains("Good signature from \"Alice", status);

            var signOnly = MailFile.Read(_fixture.WriteMail("bob@example.org", "Words.\n"));
            // With both defaults on, the true third flag clicks encrypt and unmarks it, so the
            // body leaves clearsigned only.
            sent = Host.Send(signOnly, false, true);
            Assert.False(signOnly.GetEncrypt());
            Assert.StartsWith("-----BEGIN PGP SIGNED MESSAGE-----", AddInFixture.SentBody(sent));

            var draft = MailFile.Read(_fixture.WriteMail("bob@example.org", "Words.\n"));
            // Clearing both marks on the item before sending overrides the true defaults, so the
            // body goes out unchanged.
            draft.SetSign(false);
            draft.SetEncrypt(false);
            sent = Host.Send(draft, false, false);
            Assert.Equal("Words.\n", AddInFixture.SentBody(sent));
        }
    }
}
