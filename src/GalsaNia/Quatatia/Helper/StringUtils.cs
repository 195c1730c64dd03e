using GalsaNia.Quatatia.Services;
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class StringUtils
    {
        public static string FormatNumber(float value)
        {
            string formattedText = string.Empty;

            // The fraction is appended from float.ToString after dropping its leading "0", e.g.
            // 1234.5 gives "1.234" plus ".5" with a dot separator.
            float floatingCount = value - (float)Math.Floor(value);

            formattedText = FormatNumber((int)value);
            if (floatingCount > 0.0f)
            {
                formattedText = formattedText + floatingCount.ToString().Substring(1);
            }

            return formattedText;
        }

        /// <summary>
        /// Format number in display with thousand dots.
        /// </summary>
        /// <param name="value">Input numeric</param>
        public static string FormatNumber(int value)
        {
            return FormatNumber((long)value);
        }
        
        public static string FormatNumber(long value)
        {
            string formattedText = string.Empty;
            string remainingDigits = value + string.Empty;

            // Takes three digits from the right per pass, putting the localised separator between
            // groups. Example: 1234567 gives 1,234,567.
            while (remainingDigits.Length > 3)
            {
                if (formattedText != string.Empty)
                {
                    formattedText = Loca.Get("string_format_separator_thousand") + formattedText;
                }

                formattedText = remainingDigits.Substring(remainingDigits.Length - 3, 3) + formattedText;
                remainingDigits = remainingDigits.Substring(0, remainingDigits.Length - 3);
            }

            // Reached with an empty result only for values of three or fewer characters, which are
            // then returned unchanged.
            if (remainingDigits.Length != 0)
            {
                if (formattedText.Length >= 3)
                {
                    formattedText = remainingDigits + Loca.Get("string_format_separator_thousand") + formattedText;
                }
                else
                {
                    formattedText = remainingDigits;
                }
            }

            return formattedText;
        }
        
        /// <summary>
        /// Returns the given string unchanged.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The same string.</returns>
        public static string ReplaceHtmlChars(string str)
        {
			return str;
        }

		/// <summary>
		/// Provinding a random string of a specific length.
		/// !!! This method is not save for security usage, please only use this in non secured areas. !!!
		/// </summary>
		/// <returns>The random string.</returns>
		/// <param name="length">Length of the generated random string.</param>
		public static string GetRandomString(int length) {
			string baseKey = (Time.deltaTime + UnityEngine.Random.Range(1,999999)) 
							+ "arehgahrahaeh" 
							+ UnityEngine.Random.Range(1,999999)
							+ "dthadhahahaehtaej"
							+ Time.time;
			MD5CryptoServiceProvider providerMD5 = new MD5CryptoServiceProvider();
			byte[] rawString = providerMD5.ComputeHash( System.Text.Encoding.UTF8.GetBytes( baseKey ) );
			// The MD5 hex string has 32 characters, so length must be 0 to 32 or Substring throws.
			return BitConverter.ToString(rawString).Replace("-","").ToLower().Substring (0, length);
		}
    }
}
