/*
 * Turns a small set of HTML tags into NGUI markup: line breaks become newlines, bold and italic
 * become coloured spans closed by [-], and any tag left over is stripped.
 */
using System.Text.RegularExpressions;

namespace Galsania.Quatatia.Helper
{
	class HtmlNguiStringParser
	{
		private const string HTML_NEW_LINE = "<br>";
		private const string HTML_NEW_LINE_2 = "<br/>";
		private const string NGUI_NEWLINE = "\n";
		private const string HTML_FAT = "<b>";
		private const string FAT_COLOR = "FF0000";
		private const string NGUI_BRACKET_OPEN = "[";
		private const string NGUI_BRACKET_CLOSED = "]";
		private const string HTML_FAT_CLOSING = "</b>";
		private const string ITA_COLOR = "00FF00";
		private const string HTML_ITA = "<i>";
		private const string HTML_ITA_CLOSING = "</i>";
		private const string NGUI_COLOR_ENDING = "-";
		private static Regex reg;

		internal static string ReplaceHtmlInText(string value)
		{
			if (reg == null) {
				// The regex is built once on first use and then reused; it matches a < followed by
				// characters other than >, ^ or <, up to the next >.
				reg = new Regex("<[^>^<]*>");
			}

			// These replacements must run before the regex, which would otherwise strip these tags
			// too; e.g. "a<b>x</b>" becomes "a[FF0000]x[-]".
			string result = value
				.Replace(HTML_NEW_LINE, NGUI_NEWLINE)
				.Replace(HTML_NEW_LINE_2, NGUI_NEWLINE)
				.Replace(HTML_FAT, NGUI_BRACKET_OPEN + FAT_COLOR + NGUI_BRACKET_CLOSED)
				.Replace(HTML_FAT_CLOSING, NGUI_BRACKET_OPEN + NGUI_COLOR_ENDING + NGUI_BRACKET_CLOSED)
				.Replace(HTML_ITA, NGUI_BRACKET_OPEN + ITA_COLOR + NGUI_BRACKET_CLOSED)
				.Replace(HTML_ITA_CLOSING, NGUI_BRACKET_OPEN + NGUI_COLOR_ENDING + NGUI_BRACKET_CLOSED);
			result = reg.Replace(result, string.Empty);
			return result;
		}
	}
}
