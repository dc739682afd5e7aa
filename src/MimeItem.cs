/*
 * Models a MIME entity in both directions. The string constructor parses raw MIME text into header
 * values, decoded bytes and, for multipart types, recursively parsed sub-items. The other
 * constructors build parts in code, and Render writes a part back out as MIME text. Parsing first
 * detects the newline style, then reads header parameters through WorkProperty, then decodes the
 * body according to the transfer encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using ExGPG.Utility;

namespace ExGPG.Model
{
    public class MimeItem
    {
        private const string PropertyContentType = "content-type";
        private const string PropertyContentTransferEncoding = "content-transfer-encoding";
        private const string PropertyContentDisposition = "content-disposition";
        private const string PropertyCharset = "charset";
        private const string PropertyBoundary = "boundary";
        private const string PropertyFilename = "filename";

        public ContentType ContentType { get; private set; }
        public ContentEncoding ContentEncoding { get; private set; }
        public Encoding Charset { get; private set; }
        public string Boundary { get; private set; }
        public string Filename { get; private set; }
        public string Text { get; private set; }
        public byte[] Data { get; private set; }
        /// <summary>
        /// The raw text given to the parsing constructor, kept unchanged so a detached signature
        /// can be checked against exactly that text.
        /// </summary>
        public string OriginalText { get; private set; }
        public List<MimeItem> SubItems { get; private set; }

        /// <summary>
        /// The newline sequence detected in the parsed text; it is used to find the blank line
        /// after the header and to split the header into lines.
        /// </summary>
        private string newLine;

        public MimeItem(ContentType contentType, byte[] data, string filename)
        {
            this.ContentType = contentType;
            this.Filename = filename;
            this.Data = data;
        }

        public MimeItem(ContentType contentType, string text)
        {
            this.ContentType = contentType;
            this.Text = text;
        }

        public MimeItem(ContentType contentType, IEnumerable<MimeItem> items)
        {
            this.ContentType = contentType;
            this.Boundary = ExGPG.Utility.Rng.Get(32).ToHexString();
            this.SubItems = new List<MimeItem>(items);
        }

        public MimeItem(string text)
        {
            this.OriginalText = text;
            this.Charset = Encoding.UTF8;

            // When the platform newline does not occur, a lone \r is tried first and then a lone
            // \n, so text with other line endings still splits into header and body.
            if (!text.Contains(Environment.NewLine) && text.Contains("\r"))
                this.newLine = "\r";
            else if (!text.Contains(Environment.NewLine) && text.Contains("\n"))
                this.newLine = "\n";
            else
                this.newLine = Environment.NewLine;

            // The header is everything before the first blank line. The body is found by skipping
            // the header's length in the original text and trimming, which also drops the
            // separating blank line.
            var fileparts = text.Split(new[] { this.newLine + this.newLine }, StringSplitOptions.None);
            string header = fileparts[0].Trim();
            string body = text.Substring(header.Length).Trim();

            var lines = header.Split(new[] { this.newLine }, StringSplitOptions.RemoveEmptyEntries);

            // Splitting each line on ';' separates parameters from the field itself. For example,
            // "Content-Type: text/plain; charset=utf-8" gives "Content-Type: text/plain" and "
            // charset=utf-8".
            var items = lines.SelectMany(line => line.Split(new[] { ";" }, StringSplitOptions.None)).Where(item => item.Length > 0).ToArray();
            string[] parts = null;
            foreach (var item in items)
            {
                parts = null;
                // A quoted value drops its closing quote and is split on '="', so ':' or '='
                // inside the quotes survives: ' boundary="a=b"' gives "boundary" and "a=b". Other
                // items are split on ':' or '=', and only the first two pieces are used.
                if (item.Trim().EndsWith("\"") && item.Trim().Contains("=\""))
                {
                    var itemnew= item.Substring(0, item.Length - 1);
                    parts = itemnew.Split(new[] { "=\"" }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).ToArray();
                }
                else 
                {
                    parts = item.Split(new[] { ":", "=" }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).ToArray();
                }
           
                // Items with a key but no value, such as "key=", are skipped.
                if (parts.Length >= 2)
                {
                    WorkProperty(parts[0], parts[1]);
                }
            }

            this.Data = DecodeData(body);

            switch (this.ContentType)
            {
                case ContentType.MultipartMixed:
                case ContentType.MultipartSigned:
                case ContentType.MultipartAlternative:
                    this.SubItems = new List<MimeItem>();
                    // The body is split on the boundary value itself, and the text before the
                    // first boundary is skipped. Each later piece drops a leading quote, its last
                    // two characters (the "--" before the next boundary) and the surrounding
                    // whitespace. For example, "--B\r\nX\r\n--B--" split on "B" gives "--",
                    // "\r\nX\r\n--" and "--"; these become skipped, "X" and empty.
                    var bodyparts = body.Split(new[] { this.Boundary }, StringSplitOptions.None);
                    for (int i = 1; i < bodyparts.Length; i++)
                    {
                        var subitem = bodyparts[i];
                        subitem = subitem.StartsWith("\"") ? subitem.Substring(1) : subitem;
                        subitem = subitem.Substring(0, subitem.Length - 2);
                        subitem = subitem.Trim();

                        if (string.IsNullOrEmpty(subitem))
                            continue;

                        var mimeItem = new MimeItem(subitem);
                        this.SubItems.Add(mimeItem);
                    }
                    break;

                case ContentType.TextPlain:
                    // Only text/plain parts get Text, decoded from Data with the parsed charset.
                    this.Text = Charset.GetString(Data);
                    break;
            }
        }

        /// <summary>
        /// Quoted-printable text is decoded to a string and then turned into bytes with the system
        /// default code page. Unknown encoding uses code page 850, and any other encoding value
        /// throws InvalidOperationException.
        /// </summary>
        private byte[] DecodeData(string body)
        {
            switch (this.ContentEncoding)
            {
                case ContentEncoding.Text7Bit:
                    return Encoding.ASCII.GetBytes(body);
                case ContentEncoding.QuotedPrintable:
                    return Encoding.Default.GetBytes(QuotedPrintable.Decode(body)); 
                case ContentEncoding.Base64:
                    return Convert.FromBase64String(body);
                case ContentEncoding.Unknown: // e. g. application/pgp-encrypted
                    return Encoding.GetEncoding(850).GetBytes(body);
                default:
                    throw new InvalidOperationException("No content encoding.");
            }
        }

        private string Prepare(string text)
        {
            text = text.Substring(1, text.Length - 3);
            text = text.Trim();
            return text;
        }

        /// <summary>
        /// An unrecognised charset name falls back to the system default encoding instead of
        /// failing the parse.
        /// </summary>
        private Encoding GetEncoding(string encodingName)
        {
            try
            {
                return Encoding.GetEncoding(encodingName);
            }
            catch
            {
                return Encoding.Default;
            }
        }

        /// <summary>
        /// Keys are compared in lower case and one surrounding quote is stripped from each side of
        /// the value. Unrecognised keys and content-disposition are ignored.
        /// </summary>
        private void WorkProperty(string key, string value)
        {
            key = key.ToLower();
            if (value.StartsWith("\""))
                value = value.Substring(1);
            if (value.EndsWith("\""))
                value = value.Substring(0, value.Length - 1);
            switch (key)
            {
                case PropertyContentType:
                    this.ContentType = ContentTypeExtensions.ParseContentType(value);
                    break;
                case PropertyContentTransferEncoding:
                    this.ContentEncoding = ContentEncodingExtensions.ParseContentEncoding(value);
                    break;
                case PropertyCharset:
                    value = value.ToLower();
                    this.Charset = GetEncoding(value);
                    break;
                case PropertyBoundary:
                    this.Boundary = value;
                    break;
                case PropertyFilename:
                    this.Filename = value;
                    break;
                case PropertyContentDisposition:
                    break;
            }
        }

        private void AppendHeader(StringBuilder text, string property, string value)
        {
            //rfc-specification: value needs to be put in quotes if it contains any space-characters
            if (value.Contains(" "))
                text.AppendLine(property + ": \"" + value + "\"");
            else
                text.AppendLine(property + ": " + value);
        }

        /// <summary>
        /// For example, "content-type: text/plain" becomes "content-type: text/plain;
        /// charset="utf-8"".
        /// </summary>
        private void AppendParameter(StringBuilder text, string parameter, string value)
        {
            //the parameter belongs to the content-type header, the first line written
            text.Insert(text.ToString().IndexOf(Environment.NewLine), "; " + parameter + "=\"" + value + "\"");
        }

        /// <summary>
        /// The content-type header is written first, which AppendParameter relies on. Leaf parts
        /// are written as base64 after a blank line. A multipart writes "--" plus the boundary
        /// before each rendered sub-item and closes with "--" boundary "--"; any other type throws.
        /// </summary>
        public string Render()
        {
            StringBuilder result = new StringBuilder();

            AppendHeader(result, PropertyContentType, ContentType.Render());

            switch (this.ContentType)
            {
                case ContentType.ApplicationPgpSignature:
                case ContentType.ApplicationOctetStream:
                case ContentType.Image:
                    AppendHeader(result, PropertyContentTransferEncoding, ContentEncoding.Base64.Render());
                    if (!string.IsNullOrEmpty(this.Filename))
                        AppendHeader(result, PropertyFilename, this.Filename);
                    result.AppendLine();
                    result.AppendLine(Convert.ToBase64String(this.Data));
                    break;
                case ContentType.TextPlain:
                    AppendHeader(result, PropertyContentTransferEncoding, ContentEncoding.Base64.Render());
                    AppendParameter(result, PropertyCharset, "utf-8");
                    result.AppendLine();
                    // Text is always re-encoded as UTF-8, matching the charset parameter just
                    // added, whatever charset it was parsed with.
                    result.AppendLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(this.Text)));
                    break;

                case ContentType.MultipartMixed:
                case ContentType.MultipartSigned:
                case ContentType.MultipartAlternative:
                    AppendParameter(result, PropertyBoundary, this.Boundary);
                    result.AppendLine();
                    foreach (var item in this.SubItems)
                    {
                        result.AppendLine("--" + this.Boundary);
                        result.AppendLine(item.Render());
                        result.AppendLine();
                    }
                    result.AppendLine("--" + this.Boundary + "--");
                    break;
                default:
                    throw new InvalidOperationException("Cannot render this type of mime item.");
            }

            return result.ToString();
        }
    }
}
