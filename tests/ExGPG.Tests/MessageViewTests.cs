/*
 * Exercises the message view of the add-in against one prepared mail per test. The constructor
 * sends a mail with an inner attachment through the host and reuses the sent body as the body of a
 * new mail to Bob and Carol, with Dave in CC and a .gpg file encrypted to Alice attached. It then
 * opens that mail and keeps its single GpgMessageDisplay. Tests reach private menu items and the
 * list by reflection, answer message boxes through the fixture and other dialogs with their own
 * Dialogs. They check files under Work/opened, the rewritten mail file, console output and font
 * sizes. Dispose closes the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
using Xunit;

namespace ExGPG.Tests
{
    /// <summary>The buttons and menus of the encrypted message view, on a mail that carries a .gpg
    /// attachment and a MIME attachment inside its ciphertext.</summary>
    [Collection("AddIn")]
    public class MessageViewTests : IDisposable
    {
        private readonly AddInFixture _fixture;
        private readonly string _path;
        /// <summary>
        /// Six hex characters keep this test's file names apart, including the files under the
        /// shared temp folder, from other tests and runs.
        /// </summary>
        private readonly string _name = Guid.NewGuid().ToString("N").Substring(0, 6);
        private readonly Form _window;
        private readonly GpgMessageDisplay _display;

        public MessageViewTests(AddInFixture fixture)
        {
            _fixture = fixture;
            fixture.Reset();
            // Host.Send gives the path of the sent mail file; only its body is reused below, so
            // the inner attachment travels inside that body.
            var sent = Host.Send(MailFile.Read(fixture.WriteMail("bob@example.org", "Secret words.\n", "inner" + _name + ".txt", "inner data")), false, true);
            // The attachment is written empty only to get its Attachment line; the next gpg call
            // overwrites it, --yes allowing that without a prompt.
            _path = fixture.WriteMail("bob@example.org; carol@example.org", AddInFixture.SentBody(sent), "doc" + _name + ".txt.gpg", "");
            var folder = Path.GetDirectoryName(_path);
            AddInFixture.Gpg(fixture.AliceHome, "--output \"" + Path.Combine(folder, "doc" + _name + ".txt.gpg") + "\" --encrypt --recipient alice@example.org", "doc data");
            // WriteMail always writes an empty CC, so it is patched here to give ReplyAll a CC to
            // carry over.
            File.WriteAllText(_path, File.ReadAllText(_path).Replace("CC: \n", "CC: dave@example.org\n"));
            _window = Host.Open(MailFile.Read(_path));
            _window.Show();
            // Single throws unless exactly one GpgMessageDisplay is in Host.Regions once the
            // window is shown.
            _display = Host.Regions.OfType<GpgMessageDisplay>().Single();
        }

        public void Dispose()
        {
            // Only the window is closed; the fixture's keyrings and add-in stay for the next test.
            _window.Dispose();
        }

        private ListView List
        {
            // The field name must match the private field's spelling exactly, or Private.Field
            // throws.
            get { return Private.Field<ListView>(_display, "AttachementListView"); }
        }

        /// <summary>
        /// Selects every item whose text starts with prefix and clears the rest, so one call picks
        /// the doc or the inner file alone.
        /// </summary>
        private void Select(string prefix)
        {
            foreach (ListViewItem item in List.Items)
                item.Selected = item.Text.StartsWith(prefix);
        }

        [Fact]
        public void OpenDecryptsTheFileAndOpensThePlainContent()
        {
            // Plants a stale file under the .bat name that opening doc would use; the loop below
            // waits up to 100 × 100 ms for it and the inner one to be gone.
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "doc" + _name + ".txt.bat"), "left from an opening that never ended");
            foreach (var prefix in new[] { "doc", "inner" })
            {
                Select(prefix);
                Private.Field<ToolStripMenuItem>(_display, "openToolStripMenuItem").PerformClick();
            }

            // The plain contents must show up under Work/opened, doc from the decrypted .gpg file
            // and inner from inside the ciphertext body.
            Assert.Equal("doc data", WaitForFile(Path.Combine(_fixture.Work, "opened", "doc" + _name + ".txt")));
            Assert.Equal("inner data", WaitForFile(Path.Combine(_fixture.Work, "opened", "inner" + _name + ".txt")));
            foreach (var prefix in new[] { "doc", "inner" })
            {
                var batFile = Path.Combine(Path.GetTempPath(), prefix + _name + ".txt.bat");
                for (int i = 0; i < 100 && File.Exists(batFile); i++)
                    Thread.Sleep(100);
                Assert.False(File.Exists(batFile));
            }
        }

        [Fact]
        public void OpeningAnAttachedProgramAsksFirstAndOpensItOnlyOnYes()
        {
            // The body is the encrypted one of the shared mail, while run<name>.bat is a plain
            // attachment; Items[0] is taken to be that .bat.
            var path = _fixture.WriteMail("alice@example.org", AddInFixture.SentBody(_path), "run" + _name + ".bat", "echo run");
            using (var window = Host.Open(MailFile.Read(path)))
            {
                window.Show();
                var display = Host.Regions.OfType<GpgMessageDisplay>().Single();
                Private.Field<ListView>(display, "AttachementListView").Items[0].Selected = true;
                var open = Private.Field<ToolStripMenuItem>(display, "openToolStripMenuItem");

                // The fixture's watcher clicks No on the warning; Assert.Single then requires that
                // exactly one message box came up.
                _fixture.MessageAnswer = "No";
                open.PerformClick();
                Assert.Contains("run" + _name + ".bat can run a program", Assert.Single(_fixture.Messages));
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "run" + _name + ".bat.bat")));

                // With Yes the same click must open the file, which appears under Work/opened with
                // its content unchanged.
                _fixture.MessageAnswer = "Yes";
                open.PerformClick();
                Assert.Equal("echo run", WaitForFile(Path.Combine(_fixture.Work, "opened", "run" + _name + ".bat")));
            }
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about 10 s; if the file is still missing, ReadAllText
        /// throws and the test fails.
        /// </summary>
        private static string WaitForFile(string path)
        {
            for (int i = 0; i < 100 && !File.Exists(path); i++)
                Thread.Sleep(100);
            return File.ReadAllText(path);
        }

        [Fact]
        public void SaveWritesThePlainFileWhereTheDialogPointsAndCancelSavesNothing()
        {
            var target = Path.Combine(_fixture.Work, "saved" + _name + ".txt");
            Select("doc");
            var save = Private.Field<ToolStripMenuItem>(_display, "saveToolStripMenuItem");

            // This watcher takes only non-message-box forms, here the save dialog; PerformClick
            // returns after the modal dialog closes, so the using scope covers it.
            using (new Dialogs(form => Dialogs.Click(form, "Cancel")))
                save.PerformClick();
            Assert.False(File.Exists(target));

            using (new Dialogs(form =>
            {
                // The dialog's name box starts on the plain name, without .gpg; writing the full
                // target path into it and clicking Save decides where the file goes.
                Dialogs.Find<ComboBox>(form, c => c.Text == "doc" + _name + ".txt").Text = target;
                Dialogs.Click(form, "Save");
            }))
                save.PerformClick();
            Assert.Equal("doc data", File.ReadAllText(target));
            // Neither the cancelled nor the finished save may raise a message box.
            Assert.Empty(_fixture.Messages);
        }

        [Fact]
        public void ReplyAndReplyAllQuoteTheDecryptedTextMarkedToSignAndEncrypt()
        {
            // The replies are checked as the text written to Console.Out, which is restored in
            // finally so a failing assert cannot leave output captured.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                _display.ReplyButton.PerformClick();
                var reply = output.ToString();
                output.GetStringBuilder().Clear();
                _display.ReplyAll.PerformClick();
                var replyAll = output.ToString();

                Assert.Contains("To: alice@example.org\n", reply);
                Assert.Contains("To: alice@example.org;bob@example.org;carol@example.org\nCC: dave@example.org\n", replyAll);
                foreach (var text in new[] { reply, replyAll })
                {
                    Assert.Contains("\n> Secret words.\n", text);
                    Assert.Contains("exGpgSign: True\nexGpgEncrypt: True\n", text);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void DecryptAndSaveStoresPlainBodyAndFilesOnlyWhenConfirmed()
        {
            // Declining the confirmation must leave the mail file unchanged, character for
            // character.
            var original = File.ReadAllText(_path);
            _fixture.MessageAnswer = "No";
            _display.SaveButton.PerformClick();
            Assert.Equal(original, File.ReadAllText(_path));

            _fixture.MessageAnswer = "Yes";
            _display.SaveButton.PerformClick();

            // After Yes the mail file is read back; sorting the names puts doc first and inner
            // second, which the content checks below rely on.
            var saved = MailFile.Read(_path);
            Assert.Equal("Secret words.\n", saved.Body);
            var files = saved.Attachments.Cast<Attachment>().Select(a => a.FileName).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "doc" + _name + ".txt", "inner" + _name + ".txt" }, files);
            var folder = Path.GetDirectoryName(_path);
            Assert.Equal("doc data", File.ReadAllText(Path.Combine(folder, files[0])));
            Assert.Equal("inner data", File.ReadAllText(Path.Combine(folder, files[1])));
            // Reset cleared Messages in the constructor, so this counts the message boxes of both
            // clicks together, which must be exactly two.
            Assert.Equal(2, _fixture.Messages.Count);
        }

        [Fact]
        public void DecryptAndSaveWithAnAttachmentTheOwnKeysCannotDecryptShowsTheErrorAndKeepsTheAttachments()
        {
            // Carol's armored ciphertext can be read only with her key, which Alice's keyring, the
            // one GNUPGHOME points at, does not hold.
            var ciphertext = AddInFixture.Gpg(_fixture.CarolHome, "--armor --encrypt --recipient carol@example.org", "For Carol.\n");
            var mail = MailFile.Read(_fixture.WriteMail("alice@example.org", AddInFixture.SentBody(_path), "carol" + _name + ".txt.gpg", ciphertext));
            using (var window = Host.Open(mail))
            {
                window.Show();
                _fixture.MessageAnswer = "Yes";
                Host.Regions.OfType<GpgMessageDisplay>().Single().SaveButton.PerformClick();
            }

            // The last message box must name the failure, and the mail must still hold exactly its
            // one original .gpg attachment, so the failed decryption removed nothing.
            Assert.Contains("decryption failed", _fixture.Messages.Last());
            Assert.Equal("carol" + _name + ".txt.gpg", mail.Attachments.Cast<Attachment>().Single().FileName);
        }

        [Fact]
        public void CtrlWheelAndPlusMinusKeysZoomMessageAndStatus()
        {
            var size = _display.MessageTextbox.Font.Size;
            // OnMouseWheel and OnKeyDown are protected, so they are called by reflection to feed
            // input to the text boxes directly, without focus.
            var wheel = typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance);
            var keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);

            // One wheel notch (delta 120) without Ctrl must leave the font size as it was.
            wheel.Invoke(_display.MessageTextbox, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
            Assert.Equal(size, _display.MessageTextbox.Font.Size);

            // xdotool holds Left Control in the running X session for the two wheel events; it is
            // released in finally, so a failure cannot leave Ctrl down.
            Process.Start("xdotool", "keydown Control_L").WaitForExit();
            try
            {
                wheel.Invoke(_display.MessageTextbox, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
                wheel.Invoke(_display.StatusTextbox, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
            }
            finally
            {
                Process.Start("xdotool", "keyup Control_L").WaitForExit();
            }
            // One notch on each box both raise the message font, so the two boxes share one zoom
            // level: size becomes size + 2.
            Assert.Equal(size + 2, _display.MessageTextbox.Font.Size);

            keyDown.Invoke(_display.StatusTextbox, new object[] { new KeyEventArgs(Keys.Subtract) });
            keyDown.Invoke(_display.MessageTextbox, new object[] { new KeyEventArgs(Keys.Subtract) });
            keyDown.Invoke(_display.MessageTextbox, new object[] { new KeyEventArgs(Keys.Add) });
            // From size + 2, two Subtract presses and one Add press give size + 2 − 1 − 1 + 1 =
            // size + 1 on both boxes, without Ctrl.
            Assert.Equal(size + 1, _display.MessageTextbox.Font.Size);
            Assert.Equal(size + 1, _display.StatusTextbox.Font.Size);
        }
    }
}
