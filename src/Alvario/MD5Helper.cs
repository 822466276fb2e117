using System;
using System.Security.Cryptography;
using System.Text;

namespace Alvario
{
    /// <summary>
    /// MD5 hashes for signing requests, e.g. the video reward hash.
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// The MD5 hash of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string CalculateHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
