using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ExGPG.Model
{
    public static class QuotedPrintable
    {
        /// <summary>
        /// Drops soft line breaks and turns each =XX into its byte. The bytes come back as text in
        /// Encoding.Default, which turns them back into the same bytes.
        /// </summary>
        public static string Decode(string text)
        {
            text = text.Replace("=\r\n", string.Empty).Replace("=\n", string.Empty);
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                byte value;
                if (text[i] == '=' && i + 2 < text.Length
                    && byte.TryParse(text.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    bytes.Add(value);
                    i += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.Default.GetBytes(text[i].ToString()));
                }
            }
            return Encoding.Default.GetString(bytes.ToArray());
        }
    }
}
