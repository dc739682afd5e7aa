/*
 * Opens mail in the host and inspects the `GpgMessageDisplay` region that shows decrypted text,
 * the gpg status and the attachments. The mail is either sent earlier in the same test by
 * `Host.Send` or built by encrypting with a fixture user's gpg home and writing the result into a
 * mail file. The status box colour stands for the result: light green for a good signature, white
 * for none, medium purple for a decryption error.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OutlookHost;
using Xunit;

namespace ExGPG.Tests
{
    [Collection("AddIn")]
    public class ReadTests
    {
        private readonly AddInFixture _fixture;

        public ReadTests(AddInFixture fixture)
        {
            _fixture = fixture;
            fixture.Reset();
        }

        /// <summary>
        /// The window is disposed before the regions are read, and the region is still expected
        /// afterwards; `SingleOrDefault` returns null when no display was created and throws if
        /// there are two.
        /// </summary>
        private GpgMessageDisplay Open(string path)
        {
            var window = Host.Open(MailFile.Read(path));
            window.Dispose();
            return Host.Regions.OfType<GpgMessageDisplay>().SingleOrDefault();
        }

        private static string[] Listed(GpgMessageDisplay display)
        {
            // Reads the display's private list view through the `Private.Field` helper, using the
            // field name exactly as it is spelled in the control.
            return Private.Field<ListView>(display, "AttachementListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void ReadMarksInlineAndAttachedCiphertextButNotPlainMail()
        {
            // Encrypted inline by the add-in itself, then read back as a received mail.
            var inline = MailFile.Read(Host.Send(MailFile.Read(_fixture.WriteMail("bob@example.org", "Secret.\n")), false, true));
            var ciphertext = AddInFixture.Gpg(_fixture.AliceHome, "--armor --encrypt --recipient alice@example.org", "Secret.\n");
            // The same kind of ciphertext arrives as an attachment with a generic .bin name under
            // a plain body.
            var attached = MailFile.Read(_fixture.WriteMail("alice@example.org", "See the attachment.\n", "ATT00002.bin", ciphertext));
            var plain = MailFile.Read(_fixture.WriteMail("alice@example.org", "Plain words.\n"));

            // Each window is closed at once; the assertions expect the open alone to set the
            // message class of both encrypted mails, without leaving any display region.
            foreach (var mail in new[] { inline, attached, plain })
                Host.Open(mail).Dispose();

            Assert.Equal("IPM.Note.ExGPG", inline.MessageClass);
            Assert.Equal("IPM.Note.ExGPG", attached.MessageClass);
            Assert.Equal("IPM.Note", plain.MessageClass);
            Assert.Empty(Host.Regions);
        }

        [Fact]
        public void SignedAndEncryptedMailWithAttachmentShowsTextGoodStatusAndAttachment()
        {
            // Signed and encrypted with one attachment, so decrypting must give back the body
            // text, the signature and the attachment name.
            var sent = Host.Send(MailFile.Read(_fixture.WriteMail("bob@example.org", "Secret words.\n", "note.txt", "note data")), true, true);

            var display = Open(sent);

            Assert.Equal("Secret words.\n", display.MessageTextbox.Text);
            Assert.Contains("Good signature from \"Alice", display.StatusTextbox.Text);
            Assert.Equal(Color.LightGreen, display.StatusTextbox.BackColor);
            Assert.Equal(new[] { "note.txt" }, Listed(display));
        }

        [Fact]
        public void EncryptedInlineBodyShowsItsText()
        {
            // Non-ASCII text checks that the UTF-8 characters come back intact; the shown text is
            // expected to end with one newline more than was sent.
            var sent = Host.Send(MailFile.Read(_fixture.WriteMail("bob@example.org", "Grüße, Bob.\n")), false, true);

            var display = Open(sent);

            Assert.Equal("Grüße, Bob.\n\n", display.MessageTextbox.Text);
            // White means no signature status, since this mail was encrypted without signing.
            Assert.Equal(Color.White, display.StatusTextbox.BackColor);
            Assert.Empty(Listed(display));
        }

        [Fact]
        public void MailSentAsEncryptedAscShowsTheDecryptedText()
        {
            // 1,200,000 seeded random bytes give 1,600,000 base64 characters plus line breaks,
            // large enough that the sent ciphertext goes out as an encrypted.asc attachment.
            var bytes = new byte[1200000];
            new System.Random(2).NextBytes(bytes);
            // Line breaks are turned into plain `\n` so the text matches what the display returns.
            var text = System.Convert.ToBase64String(bytes, System.Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n");
            var sent = Host.Send(MailFile.Read(_fixture.WriteMail("bob@example.org", text + "\n")), false, true);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(sent), "encrypted.asc")));

            var display = Open(sent);

            Assert.Equal(text + "\n\n", display.MessageTextbox.Text);
            Assert.Empty(Listed(display));
        }

        [Fact]
        public void PgpMimeMailFromAnotherProgramShowsQuotedPrintableTextAndBase64Attachment()
        {
            // The MIME text has a quoted-printable part with a soft line break and an escaped `=`,
            // plus a base64 attachment; the line break before each boundary belongs to the
            // boundary, so the expected text ends at "sign.".
            var mime = "Content-Type: multipart/mixed; boundary=\"XyZ\"\n\n"
                + "--XyZ\nContent-Type: text/plain; charset=utf-8\nContent-Transfer-Encoding: quoted-printable\n\n"
                + "Gr=C3=BC=C3=9Fe, a soft=\n break and =3D sign.\n"
                + "--XyZ\nContent-Type: application/pdf; name=\"report.pdf\"\nContent-Disposition: attachment; filename=\"report.pdf\"\nContent-Transfer-Encoding: base64\n\n"
                + "JVBERi0xLjQK\n"
                + "--XyZ--\n";
            // Bob signs and encrypts for Alice; `--trust-model always` lets gpg encrypt to Alice's
            // key without a trust check.
            var ciphertext = AddInFixture.Gpg(_fixture.BobHome, "--trust-model always --armor --sign --encrypt --recipient alice@example.org", mime);
            var path = _fixture.WriteMail("alice@example.org", "", "encrypted.asc", ciphertext);

            var display = Open(path);

            Assert.Equal("Grüße, a soft break and = sign.", display.MessageTextbox.Text);
            Assert.Equal(Color.LightGreen, display.StatusTextbox.BackColor);
            var attachment = Private.Field<ListView>(display, "AttachementListView").Items.Cast<ListViewItem>().Single();
            Assert.Equal("report.pdf", attachment.Text);
            // The attachment's icon index must match the PDF file type.
            Assert.Equal((int)FileType.Pdf, attachment.ImageIndex);
        }

        [Fact]
        public void MailTheOwnKeysCannotDecryptShowsTheErrorAndItsOwnBody()
        {
            // Carol encrypts to her own key, which the reading user's keys cannot decrypt.
            var ciphertext = AddInFixture.Gpg(_fixture.CarolHome, "--armor --encrypt --recipient carol@example.org", "For Carol.\n");
            var path = _fixture.WriteMail("carol@example.org", ciphertext);

            var display = Open(path);

            // On failure the display shows the mail's own body, the ciphertext as received.
            Assert.Equal(ciphertext, display.MessageTextbox.Text);
            Assert.Contains("decryption failed", display.StatusTextbox.Text);
            Assert.Equal(Color.MediumPurple, display.StatusTextbox.BackColor);
        }
    }
}
