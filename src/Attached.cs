/*
 * Base for an attachment that can be written out in plain form. Subclasses supply the plain
 * filename and the save step, and Type sorts that filename into a file category by its extension
 * alone, without reading the file.
 */
using System.IO;

namespace ExGPG.Model
{
    public abstract class Attached
    {
        public abstract string PlainFilename { get; }
        public abstract void SavePlain(string filename);

        public FileType Type
        {
            get
            {
                // Matching ignores case, so "REPORT.PDF" gives Pdf; a name with no extension
                // yields an empty string and falls to Unknown.
                switch (Path.GetExtension(PlainFilename).ToLower())
                {
                    case ".doc":
                    case ".docx":
                    case ".odt":
                        return FileType.TextDocument;

                    case ".xls":
                    case ".xlsx":
                    case ".ods":
                        return FileType.Spreadsheet;

                    case ".pdf":
                        return FileType.Pdf;

                    case ".jpg":
                    case ".jpeg":
                    case ".bmp":
                    case ".png":
                    case ".tif":
                    case ".gif":
                    case ".psd":
                    case ".svg":
                        return FileType.Image;

                    default:
                        return FileType.Unknown;
                }
            }
        }
    }
}
