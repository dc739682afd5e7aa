/*
 * Verifies signatures through GnuPGWrapper with Commands.Verify. Check passes an inline-signed
 * body directly. The detached path writes the signature and the data to temporary files and
 * retries with zero to four extra trailing newlines on the data, stopping at the first attempt
 * that is not judged a bad signature. Status text is taken from the wrapper's ErrorString.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Xml.Serialization;
using ExGPG.Model;

namespace ExGPG
{
    public static class Signature
    {
        public static GpgOutput Check(string signedData)
        {
            // The wrapper's ErrorString becomes the status, and the signed body is passed along
            // unchanged.
            var gpg = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gpg.command = Commands.Verify;
            gpg.ExecuteCommand(signedData);
            return new GpgOutput(gpg.ErrorString, signedData, null);
        }

        public static string CheckSignature(MimeItem signature, MimeItem data)
        {
            bool valid = false; 
            for (int newlineCount = 0; newlineCount < 5 && !valid; newlineCount++)
            {
                var newData = data.OriginalText;
                for (int i = 0; i < newlineCount; i++)
                {
                    newData += Environment.NewLine;
                }
                string status;
                valid = TryCheckSignature(data.Charset.GetString(signature.Data), newData, out status);
            }
            // The returned status comes from the string overload, which runs the newline retries
            // on the original text.
            return CheckSignature(signature.Charset.GetString(signature.Data), data.OriginalText);
        }

        public static string CheckSignature(string signatureString, string dataString)
        {
            bool valid = false;
            string status = null;
            // Trailing newlines can differ between the signed text and the stored text. With
            // newlineCount 2, for example, the data is tried with two Environment.NewLine
            // appended. There are up to five attempts, and status holds the output of the last one
            // run.
            for (int newlineCount = 0; newlineCount < 5 && !valid; newlineCount++)
            {
                var newData = dataString;
                for (int i = 0; i < newlineCount; i++)
                {
                    newData += Environment.NewLine;
                }
                valid = TryCheckSignature(signatureString, newData, out status);
            }
            return status;
        }
         
        public static bool TryCheckSignature(string signatureString, string dataString, out string status)
        {
            var signaturetempFilename = Path.GetTempFileName();
            var datatempFilename = Path.GetTempFileName();
            File.WriteAllText(signaturetempFilename, signatureString);
            File.WriteAllText(datatempFilename, dataString);

            var gpgWrapper = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gpgWrapper.command = Commands.Verify;
            gpgWrapper.inputFile = signaturetempFilename;
            gpgWrapper.inputFile2 = datatempFilename;

            // Any exception from the run is caught and dropped, so the outcome rests only on
            // ErrorString.
            try
            {
                gpgWrapper.ExecuteCommand(string.Empty);
            }
            catch { }

            status = gpgWrapper.ErrorString;
            File.Delete(signaturetempFilename);
            File.Delete(datatempFilename);
            // Any result other than a bad signature counts as valid, which ends the caller's
            // retries.
            return GpgConst.GetResult(gpgWrapper.ErrorString) != GpgResult.BadSignature;
        }
    }
}
