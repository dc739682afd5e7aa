/*
 * Sends composed mail through `Host.Send` with the sign and encrypt flags and inspects what left.
 * `SentBody` gives the sent body, and the files beside the sent mail are the attachments that went
 * with it. The tests then run gpg with Alice's or Bob's home to verify or decrypt that output. The
 * last test expects a failed encryption to cancel the send and leave the mail as it was.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using OutlookHost;
using Xunit;

namespace ExGPG.Tests
{
    [Collection("AddIn")]
    public class SendTests
    {
        private readonly AddInFixture _fixture;

        public SendTests(AddInFixture fixture)
        {
            _fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void SignClearSignsTheFixedWidthBodyAndAddsSignedCopiesOfTheAttachments()
        {
            var longLine = string.Join(" ", Enumerable.Repeat("word", 30));
            // The random suffix makes the name unique, so the file of the same name written to the
            // Personal folder belongs to this test only.
            var name = "note" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt";
            var path = _fixture.WriteMail("bob@example.org", longLine + "\n", name, "note data");
            var ownFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
            File.WriteAllText(ownFile, "own data");

            var sent = Host.Send(MailFile.Read(path), true, false);

            // The send must leave the user's own file of the same name untouched.
            Assert.Equal("own data", File.ReadAllText(ownFile));
            File.Delete(ownFile);
            var body = AddInFixture.SentBody(sent);
            Assert.StartsWith("-----BEGIN PGP SIGNED MESSAGE-----", body);
            // 30 words joined by spaces make a 149-character line, so the body must contain its
            // fixed-width form rather than the original line.
            Assert.Contains(MailItemExtension.FixWidth(longLine), body);
            string status;
            AddInFixture.Gpg(_fixture.AliceHome, "--verify", body, out status);
            Assert.Contains("Good signature from \"Alice", status);
            var folder = Path.GetDirectoryName(sent);
            Assert.Equal("note data", File.ReadAllText(Path.Combine(folder, name)));
            // Beside the plain copy there must be a `.gpg` file whose content decrypts back to the
            // attachment data.
            Assert.Equal("note data", AddInFixture.Gpg(_fixture.AliceHome, "--decrypt \"" + Path.Combine(folder, name + ".gpg") + "\"", null));
        }

        [Fact]
        public void SignAndEncryptPacksBodyAndAttachmentsIntoOneCiphertextForTheRecipient()
        {
            var path = _fixture.WriteMail("bob@example.org", "Secret words.\n", "note.txt", "note data");

            var sent = Host.Send(MailFile.Read(path), true, true);

            var body = AddInFixture.SentBody(sent);
            Assert.StartsWith("-----BEGIN PGP MESSAGE-----", body);
            // Only the mail itself is left in the folder: the attachment travels inside the
            // ciphertext and not as a separate file.
            Assert.Equal(new[] { "mail.txt" }, Directory.GetFiles(Path.GetDirectoryName(sent)).Select(Path.GetFileName));
            string status;
            var plain = AddInFixture.Gpg(_fixture.BobHome, "--decrypt", body, out status);
            Assert.Contains("Good signature from \"Alice", status);
            // Header names appear in lower case in the decrypted MIME, and the body and attachment
            // are base64-encoded inside it.
            Assert.Contains("content-type: multipart/mixed; boundary=\"", plain);
            Assert.Contains("content-type: text/plain; charset=\"utf-8\"", plain);
            Assert.Contains("filename: note.txt", plain);
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Secret words.\n")), plain);
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("note data")), plain);
        }

        [Fact]
        public void CiphertextOverOneMebibyteLeavesAsEncryptedAscWithNoPlainBody()
        {
            // A fixed seed makes the 1,200,000 bytes, and so the ciphertext size, the same on
            // every run.
            var random = new Random(1);
            var bytes = new byte[1200000];
            random.NextBytes(bytes);
            var text = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n");
            var path = _fixture.WriteMail("bob@example.org", text);

            var sent = Host.Send(MailFile.Read(path), false, true);

            Assert.Equal("", AddInFixture.SentBody(sent));
            var asc = Path.Combine(Path.GetDirectoryName(sent), "encrypted.asc");
            // The sent body is empty and the whole text is in encrypted.asc, which decrypts to the
            // text followed by two newlines.
            Assert.Equal(text + "\n\n", AddInFixture.Gpg(_fixture.BobHome, "--decrypt \"" + asc + "\"", null));
        }

        [Fact]
        public void FailureShowsTheErrorAndCancelsTheSendKeepingBodyAndAttachments()
        {
            // No key exists for this recipient, so encryption must fail.
            var path = _fixture.WriteMail("nokey@example.org", "Words.\n", "note.txt", "note data");
            var mail = MailFile.Read(path);

            var sent = Host.Send(mail, false, true);

            // A null result means the send was cancelled; exactly one message is shown, and the
            // mail keeps its body and its one attachment.
            Assert.Null(sent);
            Assert.StartsWith("Error encrypting message", Assert.Single(_fixture.Messages));
            Assert.Equal("Words.\n", mail.Body);
            Assert.Equal("note.txt", mail.Attachments.Cast<Microsoft.Office.Interop.Outlook.Attachment>().Single().FileName);
        }
    }
}
