using System;
using System.Security.Cryptography;
using System.Text;

namespace Alvario.Crypto
{
    /// <summary>
    /// Hashes and random tokens for signing requests to the payment server.
    /// </summary>
    public static class CryptoHelper
    {
        private const string RandomCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private static readonly Random _random = new Random();

        /// <summary>
        /// The MD5 hash of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }

        /// <summary>
        /// A random text of the given length made of letters and digits.
        /// </summary>
        public static string GetRandomString(int length)
        {
            var result = new StringBuilder(length);
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                {
                    result.Append(RandomCharacters[_random.Next(RandomCharacters.Length)]);
                }
            }
            return result.ToString();
        }
    }
}
