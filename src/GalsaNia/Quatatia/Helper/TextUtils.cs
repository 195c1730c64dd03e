/*
 * Wraps a label's text by inserting \r\n breaks so each line's printed width stays under the
 * label's width. MakeTextFit loads the label's settings into NGUIText's shared static state, which
 * the measurements in FitTextToWidth depend on, so it must run first. FitTextToWidth breaks the
 * text at a space, or else at a hyphen, and then recurses on what follows the first break.
 */
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public class TextUtils
    {
        public TextUtils()
        {

        }

        public static void MakeTextFit(UILabel label)
        {
            //Force refresh variables
            label.UpdateNGUIText();

            NGUIText.fontSize = label.fontSize;
            // Both rect sizes are set to the maximum so that label.width is the only limit applied
            // here.
            NGUIText.rectWidth = Int32.MaxValue;
            NGUIText.rectHeight = Int32.MaxValue;
            string wrapped = FitTextToWidth(label.text, label.width);

            label.text = wrapped;
        }

        static string FitTextToWidth(string text, int targetWidth)
        {
            if (NGUIText.CalculatePrintedSize(text).x < targetWidth)
                return text;

            string subString = text;
            // Drops trailing words one at a time. For example, if only "aa bb" of "aa bb cc" fits,
            // subString becomes "aa bb".
            while (NGUIText.CalculatePrintedSize(subString).x > targetWidth)
            {
                if (subString.LastIndexOf(' ') == -1)
                {
                    break;
                }
                subString = subString.Substring(0, subString.LastIndexOf(' '));
            }

            if (NGUIText.CalculatePrintedSize(subString).x < targetWidth)
            {
                text = ReplaceFirst(text, subString + " ", subString + "\r\n");
            }
            else
            {
                string subStringHyphen = text;
                while (NGUIText.CalculatePrintedSize(subStringHyphen + "-").x > targetWidth)
                {
                    if (subStringHyphen.LastIndexOf('-') == -1)
                    {
                        break;
                    }
                    subStringHyphen = subStringHyphen.Substring(0, subStringHyphen.LastIndexOf('-'));
                }

                if (NGUIText.CalculatePrintedSize(subStringHyphen).x < targetWidth)
                {
                    text = ReplaceFirst(text, subStringHyphen + "-", subStringHyphen + "-" + "\r\n");                    
                }
                else if (subString.Length < text.Length)
                {
                    text = ReplaceFirst(text, subString + " ", subString + "\r\n");
                }
            }

            // Splits only at the first \r\n, whether it was already in the text or just inserted,
            // and fits the rest recursively.
            var New_Lines = text.Split(new string[] { "\r\n" }, 2, StringSplitOptions.None);
            if (New_Lines.Length == 2)
            {
                return New_Lines[0] + "\r\n" + FitTextToWidth(New_Lines[1], targetWidth);
            }

            return text;
        }

        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
