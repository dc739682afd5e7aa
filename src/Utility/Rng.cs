using System;
using System.Collections.Generic;
using System.Linq;

namespace ExGPG.Utility
{
    /// <summary>
    /// Random number generator source.
    /// </summary>
    public abstract class Rng
    {
        /// <summary>
        /// The list of available generators
        /// </summary>
        private static List<Rng> _rngs;

        /// <summary>
        /// Static ctor.
        /// </summary>
        static Rng()
        {
            // Get XORs the output of every source listed here, so each one contributes to every
            // byte.
            _rngs = new List<Rng>();
            _rngs.Add(new WindowsRng());
            _rngs.Add(new NormalizeRng(new ThreadRng()));
        }

        /// <summary>
        /// Adds new random number generator to the list.
        /// </summary>
        /// <param name="rng">New random number generator.</param>
        public static void Add(Rng rng)
        {
            // Locks the same object as Get, so a source cannot be added while a buffer is being
            // combined.
            lock (typeof(Rng))
            {
                _rngs.Add(rng);
            }
        }

        /// <summary>
        /// Generates a random value array of required size.
        /// </summary>
        /// <param name="count">
        /// Array size in bytes.
        /// </param>
        /// <returns>
        /// Random value array.
        /// </returns>
        public static byte[] Get(int count)
        {
            lock (typeof(Rng))
            {
                // Starts from a zero buffer of the requested size and folds each source's output
                // into it in list order.
                return _rngs.Aggregate(
                    new byte[count],
                    (v, rng) => Bytes.Xor(v, rng.Generate(count)));
            }
        }

        /// <summary>
        /// Generate buffer of random value.
        /// </summary>
        /// <param name="count">
        /// Size of buffer.
        /// </param>
        /// <returns>
        /// Buffer filled with random values.
        /// </returns>
        public abstract byte[] Generate(int count);

        /// <summary>
        /// Get a buffer of random size filled with random values.
        /// </summary>
        /// <param name="maxLength">
        /// Maximum length of buffer.
        /// </param>
        /// <returns>
        /// Buffer of random size filled with random values.
        /// </returns>
        public static byte[] GetRandomLength(int maxLength)
        {
            // The length ranges from 0 to maxLength - 1, so for 16 it is 0..15 and an empty buffer
            // is possible. A maxLength of zero divides by zero.
            int length = (
                Math.Abs(BitConverter.ToInt32(Rng.Get(4), 0)) % maxLength);

            return Rng.Get(length);
        }
    }

    /// <summary>
    /// Windows CryptoAPI based random number generator.
    /// </summary>
    public class WindowsRng : Rng
    {
        /// <summary>
        /// Random number generator.
        /// </summary>
        private System.Security.Cryptography.RandomNumberGenerator _rng;

        /// <summary>
        /// <see cref="Rng.Generate(Int32)"/>
        /// </summary>
        public override byte[] Generate(int count)
        {
            // Created on first use, then reused for later calls on this instance.
            if (_rng == null)
            {
                _rng = System.Security.Cryptography.RandomNumberGenerator.Create();
            }

            byte[] buffer = new byte[count];
            _rng.GetBytes(buffer);

            return buffer;
        }
    }

    /// <summary>
    /// TrimLines removes only trailing tabs, spaces, CRs and LFs, so leading whitespace is kept and
    /// all-whitespace text becomes empty.
    /// </summary>
    public static class StringUtility
    {
        private static bool IsSpace(char c)
        {
            switch (c)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    return true;

                default:
                    return false;
            }
        }

        public static string TrimLines(string text)
        {
            int index = text.Length;
            while (index > 0 && IsSpace(text[index - 1]))
                index--;

            text = text.Substring(0, index);
            return text;
        }

        public static string Firstline(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            // Splits only on Environment.NewLine, so text using bare LF stays one line. It returns
            // null when no line is non-blank, but empty for null or empty input.
            string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return lines.Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).FirstOrDefault();
        }
    }
}
