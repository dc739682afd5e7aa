/*
 * Classifies gpg's textual status output into a GpgResult and maps each result to a display color.
 * GpgOutput trims the status text and stores it with the data and filename. It derives Result from
 * the trimmed text through GpgConst.GetResult. GetResult strips known harmless messages, then
 * matches fixed English phrases as substrings in a fixed priority order.
 */
using System.Drawing;

namespace ExGPG {
    public enum GpgResult {
        Unknown,
        Success,
        Canceled,
        Error,
        BadSignature,
        CannotCheckSignature,
        GoodSignatureExpired,
        GoodSignature
    }

    public class GpgOutput {
        public GpgResult Result { get; private set; }
        public string Status { get; private set; }
        public string Data { get; private set; }
        public string Filename { get; private set; }

        /// <summary>
        /// Unknown and Success both fall to the default, White.
        /// </summary>
        public Color ResultColor {
            get {
                switch (Result) {
                    case GpgResult.Canceled: return Color.LightBlue;
                    case GpgResult.Error: return Color.MediumPurple;
                    case GpgResult.BadSignature: return Color.OrangeRed;
                    case GpgResult.CannotCheckSignature: return Color.Yellow;
                    case GpgResult.GoodSignatureExpired: return Color.GreenYellow;
                    case GpgResult.GoodSignature: return Color.LightGreen;
                    default: return Color.White;
                }
            }
        }

        public GpgOutput(string status, string data, string filename) {
            Status = Utility.StringUtility.TrimLines(status);
            Data = data;
            Filename = filename;
            Result = GpgConst.GetResult(Status);
        }
    }

    public static class GpgConst {
        public const string Signed = "BEGIN PGP SIGNED MESSAGE";
        public const string Crypted = "BEGIN PGP MESSAGE";
        public const string Sig = "BEGIN PGP SIGNATURE";

        public const string CannotCheckSignature = "Can't check signature";
        public const string BadSignature = "BAD signature from";
        public const string GoodSignature = "Good signature from";
        public const string KeyExpired = "This key has expired";

        public const string Error = "Error";
        public const string BadPassphraseText = "Wrong passphrase.";
        public const string Failed = "failed";
        public const string BadPassphrase = "bad passphrase";
        public const string OperationCancelled = "operation cancelled";

        /// <summary>
        /// The first matching check wins: cancellation, then any error wording, then signature
        /// outcomes. So text with both 'Good signature from' and 'failed' yields Error. The cancel
        /// and error checks ignore case, while signature phrases are matched case-sensitively.
        /// </summary>
        public static GpgResult GetResult(string text) {
            // Stripping runs first because the ignored message contains 'failed' and would
            // otherwise turn such a run into an Error.
            foreach (string phrase in IgnoreMessages) {
                text = text.Replace(phrase, string.Empty);
            }

            if (text.ToUpperInvariant().Contains(OperationCancelled.ToUpperInvariant())) {
                return GpgResult.Canceled;
            }

            if (text.ToUpperInvariant().Contains(Error.ToUpperInvariant()) ||
                text.ToUpperInvariant().Contains(Failed.ToUpperInvariant()) ||
                text.ToUpperInvariant().Contains(BadPassphrase.ToUpperInvariant())) {
                return GpgResult.Error;
            }

            // Checked before plain GoodSignature, since text with both phrases would otherwise
            // stop at the next test.
            if (text.Contains(GoodSignature) && text.Contains(KeyExpired)) {
                return GpgResult.GoodSignatureExpired;
            }

            if (text.Contains(GoodSignature)) {
                return GpgResult.GoodSignature;
            }

            if (text.Contains(BadSignature)) {
                return GpgResult.BadSignature;
            }

            if (text.Contains(CannotCheckSignature)) {
                return GpgResult.CannotCheckSignature;
            }

            // Text matching none of the phrases, including empty text, counts as Success.
            return GpgResult.Success;
        }

        public readonly static string[] IgnoreMessages = new string[] {
            "gpg: AllowSetForegroundWindow(5880) failed: Access is denied."
        };
    }
}
