/*
 * Replaces only the first occurrence of search, so ReplaceFirst("a-b-c", "-", "+") gives "a+b-c"
 * and text without search comes back unchanged.
 */
namespace GalsaNia.Quatatia.Helper
{
    public class TextUtils
    {
        public static string ReplaceFirst(string text, string search, string replace)
        {
            var pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
