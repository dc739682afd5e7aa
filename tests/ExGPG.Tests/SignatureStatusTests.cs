/*
 * Checks that opening clearsigned mail shows a `GpgStatusDisplay` region whose text and colour
 * follow gpg's verdict, and that plain mail shows none. It also calls `Signature.CheckSignature`
 * directly with a detached signature. The `Open` helper reads the region while the window is still
 * open and requires the window to have exactly one text box.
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
    public class SignatureStatusTests
    {
        private readonly AddInFixture _fixture;

        public SignatureStatusTests(AddInFixture fixture)
        {
            _fixture = fixture;
            fixture.Reset();
        }

        private GpgStatusDisplay Open(string path)
        {
            using (var window = Host.Open(MailFile.Read(path)))
            {
                var display = Host.Regions.OfType<GpgStatusDisplay>().SingleOrDefault();
                Assert.Single(window.Controls.OfType<TextBox>());
                return display;
            }
        }

        [Fact]
        public void SignedMailShowsItsStatusBeneathTheBody()
        {
            var signed = Host.Send(MailFile.Read(_fixture.WriteMail("bob@example.org", "Signed words.\n")), true, false);
            // Changing the words after signing must turn the result into a BAD signature.
            var changed = _fixture.WriteMail("bob@example.org", AddInFixture.SentBody(signed).Replace("Signed words", "Signed lies"));
            // Clearsigned by Carol, whose signature the reading side cannot check, giving the
            // yellow status.
            var unknown = _fixture.WriteMail("bob@example.org", AddInFixture.Gpg(_fixture.CarolHome, "--clearsign", "From Carol.\n"));
            var plain = _fixture.WriteMail("bob@example.org", "Plain words.\n");

            var good = Open(signed);
            Assert.Contains("Good signature from \"Alice", good.StatusTextbox.Text);
            Assert.Equal(Color.LightGreen, good.StatusTextbox.BackColor);
            var bad = Open(changed);
            Assert.Contains("BAD signature from \"Alice", bad.StatusTextbox.Text);
            Assert.Equal(Color.OrangeRed, bad.StatusTextbox.BackColor);
            var cannot = Open(unknown);
            Assert.Contains("Can't check signature", cannot.StatusTextbox.Text);
            Assert.Equal(Color.Yellow, cannot.StatusTextbox.BackColor);
            // Plain mail gets no status region, so the helper returns null.
            Assert.Null(Open(plain));
        }

        [Fact]
        public void DetachedSignatureChecksAgainstItsDataOnly()
        {
            var signature = AddInFixture.Gpg(_fixture.AliceHome, "--armor --detach-sign", "Signed data.\n");

            // The same detached signature is good against the data it was made over and bad
            // against any other text.
            Assert.Equal(GpgResult.GoodSignature, GpgConst.GetResult(Signature.CheckSignature(signature, "Signed data.\n")));
            Assert.Equal(GpgResult.BadSignature, GpgConst.GetResult(Signature.CheckSignature(signature, "Other data.\n")));
        }
    }
}
