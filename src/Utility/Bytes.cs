/*
 * Byte-array helpers: XOR of two arrays, copying out a range, and uppercase hex without dashes.
 */
using System;

namespace ExGPG.Utility
{
    public static class Bytes
    {
        public static byte[] Xor(byte[] a, byte[] b)
        {
            // The result takes a's length, so b must be at least as long.
            var result = new byte[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                result[i] = (byte)(a[i] ^ b[i]);
            }
            return result;
        }

        public static byte[] Part(this byte[] data, int offset, int count)
        {
            var result = new byte[count];
            Array.Copy(data, offset, result, 0, count);
            return result;
        }

        public static string ToHexString(this byte[] data)
        {
            // BitConverter gives "AB-CD" for {0xAB, 0xCD}; removing the dashes leaves "ABCD".
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }
    }
}
