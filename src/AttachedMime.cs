/*
 * Presents an already decoded MIME part as an attachment: the filename comes from the part's
 * headers, and saving writes the part's bytes directly, with no decryption step.
 */
using System.IO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG.Model
{
    public class AttachedMime : Attached
    {
        private MimeItem _item;

        public AttachedMime(MimeItem item)
        {
            _item = item;
        }

        public override string PlainFilename
        {
            get
            {
                return _item.Filename;
            }
        }

        public override void SavePlain(string filename)
        {
            File.WriteAllBytes(filename, _item.Data);
        }
    }
}
