/*
 * Converts between the ContentEncoding enum and its lowercase header tokens "quoted-printable",
 * "base64" and "7bit", in both directions. Render throws for any member without a token, but
 * parsing maps unrecognised text to Unknown instead of failing.
 */
using System;

namespace ExGPG
{
    public static class ContentEncodingExtensions
    {
        public static string Render(this ContentEncoding value)
        {
            switch (value)
            {
                case ContentEncoding.QuotedPrintable:
                    return "quoted-printable";
                case ContentEncoding.Base64:
                    return "base64";
                case ContentEncoding.Text7Bit:
                    return "7bit";
                default:
                    throw new ArgumentException("Cannot render this content encoding.");
            }
        }

        public static ContentEncoding ParseContentEncoding(this string value)
        {
            // Lowercasing makes the match case-insensitive, so "Base64" and "BASE64" both parse. A
            // null value throws here rather than returning Unknown.
            value = value.ToLower();

            switch (value)
            {
                case "quoted-printable":
                    return ContentEncoding.QuotedPrintable;
                case "base64":
                    return ContentEncoding.Base64;
                case "7bit":
                    return ContentEncoding.Text7Bit;
                default:
                    return ContentEncoding.Unknown;
            }
        }
    }
}
