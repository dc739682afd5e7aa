/*
 * Wraps an Outlook attachment and presents it in plain form. A name ending in .pgp or .gpg is
 * shown without that suffix and is decrypted when saved; any other attachment is shown and saved
 * as it is.
 */
using System;
using System.IO;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG.Model
{
    public class AttachedFile : Attached
    {
        private Outlook.Attachment _attachment;

        private readonly string[] _encryptedExtensions = new[] { ".pgp", ".gpg" };

        public AttachedFile(Outlook.Attachment attachment)
            : base()
        {
            _attachment = attachment;
        }

        public override string PlainFilename
        {
            get
            {
                foreach (var item in _encryptedExtensions)
                {
                    // The suffix check is case-sensitive, so "a.doc.gpg" yields "a.doc" but
                    // "a.doc.GPG" is kept whole.
                    if (_attachment.FileName.EndsWith(item))
                        return _attachment.FileName.Substring(0, _attachment.FileName.Length - item.Length);
                }
                return _attachment.FileName;
            }
        }

        public override void SavePlain(string filename)
        {
            if (_encryptedExtensions.Any(e => _attachment.FileName.EndsWith(e)))
            {
                // The tick-count prefix keeps this temporary copy apart from other saves of the
                // same name. The copy is deleted before the result is checked, so a returned error
                // or cancel still leaves no copy behind.
                string tempFilename = Path.Combine(Path.GetTempPath(), DateTime.Now.Ticks + "_" + Path.GetFileName(_attachment.FileName));
                _attachment.SaveAsFile(tempFilename);
                var output = Encryption.DecryptFile(tempFilename, filename);
                File.Delete(tempFilename);
                if (output.Result == GpgResult.Error || output.Result == GpgResult.Canceled)
                    throw new GnuPGException(output.Status);
            }
            else
                _attachment.SaveAsFile(filename);
        }
    }
}
