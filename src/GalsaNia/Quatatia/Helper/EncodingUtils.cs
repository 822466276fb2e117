using System;
using Alvario;

namespace GalsaNia.Quatatia.Helper
{
    public static class EncodingUtils
    {
        /// <summary>
        /// Returns lowercase hex with 32 characters. ASCII encoding turns each non-ASCII character
        /// into '?', so different strings can produce the same sum.
        /// </summary>
        public static string GetMd5Sum(string str)
        {
            // First we need to convert the string into bytes, which
            // means using a text encoder.
            byte[] encodedBytes = System.Text.Encoding.ASCII.GetBytes(str);
            // Create the MD5.
            var md5 = System.Security.Cryptography.MD5.Create();
            // Convert the encoded bytes to hash.
            byte[] hashedBytes = md5.ComputeHash(encodedBytes);
            // Convert the encoded bytes back to a 'readable' string
            return BitConverter.ToString(hashedBytes).Replace("-", string.Empty).ToLower();
        }

        public static string GetUniqueDeviceIdentifier(bool hash = false, string salt = "")
        {
            return UniqueIdentifier.GetUniqueDeviceIdentifier(hash, salt);
        }
    }
}
