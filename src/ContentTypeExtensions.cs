/*
 * Converts between the ContentType enum and MIME type strings. Render maps six members to fixed
 * strings and throws for any other member, such as Image or Unknown. ParseContentType tries exact
 * matches first and then falls back to substring checks. Rendering and parsing are therefore not
 * inverses: "image/png" parses to Image, which Render rejects.
 */
using System;

namespace ExGPG
{
    public static class ContentTypeExtensions
    {
        public static string Render(this ContentType value)
        {
            switch (value)
            {
                case ContentType.MultipartAlternative:
                    return "multipart/alternative";
                case ContentType.MultipartMixed:
                    return "multipart/mixed";
                case ContentType.MultipartSigned:
                    return "multipart/signed";
                case ContentType.TextPlain:
                    return "text/plain";
                case ContentType.ApplicationPgpSignature:
                    return "application/pgp-signature";
                case ContentType.ApplicationOctetStream:
                    return "application/octet-stream";
                default:
                    throw new ArgumentException("Cannot render this content type.");
            }
        }

        public static ContentType ParseContentType(this string value)
        {
            // Only the whole lowercased value is compared, so a value carrying parameters misses
            // the exact cases. For example, "text/plain; charset=utf-8" matches none of them and
            // contains neither fallback token, so it ends as Unknown.
            value = value.ToLower();

            switch (value)
            {
                case "multipart/alternative":
                    return ContentType.MultipartAlternative;
                case "multipart/mixed":
                    return ContentType.MultipartMixed;
                case "multipart/signed":
                    return ContentType.MultipartSigned;
                case "text/plain":
                    return ContentType.TextPlain;
                case "application/pgp-signature":
                    return ContentType.ApplicationPgpSignature;
            }

            // Any other value containing "application/", such as "application/pdf", is reported as
            // an octet stream. The test is a substring match, so the token may appear anywhere in
            // the string.
            if (value.Contains("application/"))
                return ContentType.ApplicationOctetStream;

            if (value.Contains("image/"))
                return ContentType.Image;

            return ContentType.Unknown;
        }
    }
}
