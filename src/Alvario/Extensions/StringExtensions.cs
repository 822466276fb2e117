/*
 * UTF-8 conversions between strings and byte arrays; GetString undoes GetBytes.
 */
using System.Text;

namespace Alvario.Extensions
{
    public static class StringExtensions
    {
        public static byte[] GetBytes(this string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static string GetString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
