/*
 * Text starting with a content-type header is read as MIME. Its part tree is flattened to leaves;
 * the first unnamed text/plain leaf is the body, and every named leaf is an attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ExGPG.Model
{
    /// <summary>
    /// Splits decrypted text into the message body and its attachments. Text that is no MIME
    /// document is the body itself.
    /// </summary>
    public class MimeDecoder
    {
        public string Body { get; private set; }
        public IEnumerable<MimeItem> Attachments { get; private set; }

        public MimeDecoder(string text)
        {
            text = text ?? string.Empty;
            if (!text.TrimStart().StartsWith("content-type:", StringComparison.OrdinalIgnoreCase))
            {
                // Text that is not MIME goes back to its code page 850 bytes and is read again in
                // Encoding.Default.
                Body = Encoding.Default.GetString(Encoding.GetEncoding(850).GetBytes(text));
                Attachments = new MimeItem[0];
                return;
            }

            var parts = Flatten(new MimeItem(text.TrimStart())).ToList();
            var body = parts.FirstOrDefault(p => p.ContentType == ContentType.TextPlain && string.IsNullOrEmpty(p.Filename));
            // With no such part, for example a document made only of attachments, the body is
            // empty.
            Body = body == null ? string.Empty : body.Text;
            Attachments = parts.Where(p => !string.IsNullOrEmpty(p.Filename)).ToList();
        }

        private static IEnumerable<MimeItem> Flatten(MimeItem item)
        {
            // A part without SubItems is a leaf, so multipart items contribute only their leaves,
            // depth first and in order.
            if (item.SubItems == null)
                return new[] { item };
            return item.SubItems.SelectMany(Flatten);
        }
    }
}
