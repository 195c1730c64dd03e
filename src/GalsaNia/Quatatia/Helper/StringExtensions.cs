/*
 * Extension forms of StringUtils.FormatNumber and ReplaceHtmlChars, so callers can write
 * value.FormatNumber(). Each one passes its argument straight through.
 */
namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Extension forms of the StringUtils helpers.
    /// </summary>
    public static class StringExtensions
    {
        public static string FormatNumber(this int value)
        {
            return StringUtils.FormatNumber(value);
        }

        public static string FormatNumber(this float value)
        {
            return StringUtils.FormatNumber(value);
        }

        public static string ReplaceHtmlChars(this string str)
        {
            return StringUtils.ReplaceHtmlChars(str);
        }
    }
}
