/*
 * Formats dates with localised patterns from Loca and turns second counts into clock-style or
 * compact duration text.
 */
using System;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Helper
{
	/// <summary>
	/// DateTime utils to offer common functionality.
	/// </summary>
	public static class DateUtils
	{
		public static string DateString(this DateTime date)
		{
			// DateString is an extension method; the other date formatters take the date as a
			// plain argument.
			return formatDate(date, Loca.Get("date_format_string_full_date_unity"));
		}

		public static string DateOnlyString(DateTime date)
		{
			return formatDate(date, Loca.Get("date_format_string_day_only"));
		}

		public static string MessageDateString(DateTime date)
		{
			return formatDate(date, Loca.Get("date_format_string_message_date_unity"));
		}

		private static string formatDate(DateTime date, string format)
		{
			return date.ToString(format);
		}

		public static string timeString(float seconds)
		{
			if (seconds == 0f)
			{
				return "00:00:00";
			}
			// Any fractional part rounds up to the next whole second, so 59.2 becomes 60 and
			// prints "00:01:00"; hours are not wrapped at 24.
			if (seconds - Math.Floor(seconds) > 0.0)
			{
				seconds = (float)Math.Floor(seconds) + 1f;
			}
			var sec = seconds % 60f;
			seconds = (seconds - sec) / 60f;
			var min = seconds % 60;
			seconds = (seconds - min) / 60;
			var h = seconds;
			
			return twoDigits(h) + ":" + twoDigits(min) + ":" + twoDigits(sec);
		}

		private static string twoDigits(float number)
		{
			// Pads values below 10 with one leading zero; the values passed in are whole numbers,
			// so no decimals appear.
			if (number < 10)
			{
				return "0" + number.ToString();
			}
			
				return number.ToString();
			
		}
		
		public static string timeSpanString(float seconds, bool forceSec=false)
		{
			if (seconds == 0f) return "0 s";

			// Rounds up like timeString. Example: 3725 splits into 1 h, 2 m and 5 s and prints "1h
			// 02m", while 90000 gives 25 h, printed as "1d 1h".
			seconds = (float)Math.Ceiling(Convert.ToDouble(seconds));

			var sec = seconds % 60f;
			seconds = (seconds - sec) / 60f;
			var min = seconds % 60f;
			seconds = (seconds - min) / 60f;
			var h = seconds;

			// Under an hour, the output is seconds alone or minutes followed by zero-padded
			// seconds.
			if (h <= 0)
			{
				if(min <= 0)
				{
					return (int)sec + "s";
				}
				else 
				{
					return (int)min + "m" + " " + twoDigits((int)sec) + "s";
				}
			}
			if (h < 24)
			{
				if(forceSec) {
					return h + "h" + " " + twoDigits((int)min) + "m" + " " + twoDigits((int)sec) + "s";
				}
				if(min <= 0) {
					return (int)h+"h";
				}
				return h + "h" + " " + twoDigits((int)min) + "m";
			}
			var d = h % 24f;
			var days = (h - d) / 24;

			if (forceSec)
			{
				return days + "d" + " " + (int)d + "h" + " " + (int)min + "m" + " " + (int)sec + "s";
			}
			return days + "d " + (int)d + "h";
		}

	}
}
