/*
 * Holds an absolute deadline built from a relative number of seconds at construction. It converts
 * that deadline back to remaining seconds, or to a clock string, measured against the current
 * local time on each call.
 */
using System;

namespace GalsaNia.Quatatia.Park
{
	public class DeltaTime 
	{
		/// <summary>
		/// delta is in seconds from now; 90 sets the deadline 90 seconds after construction.
		/// </summary>
		public DeltaTime(int delta)
		{
			DateTime = DateTime.Now + TimeSpan.FromSeconds(delta);
		}

		public DateTime DateTime { get; protected set; }
		
		internal void Add(TimeSpan timeSpan)
		{
			DateTime = DateTime + timeSpan;
		}
		
		public int GetRemainingSeconds()
		{
			// Becomes negative once the deadline has passed; the cast truncates toward zero, so
			// 2.9 seconds left gives 2.
			return (int)(DateTime - DateTime.Now).TotalSeconds;
		}

		[Obsolete("Might return a wrong time? Use DateUtils.timeSpanString instead")]
		public string GetRemainingTimeString()
		{
			var remainingTime = DateTime - DateTime.Now;
			if (remainingTime.Ticks <= 0)
				return "00:00";

			// Hours appear only from one hour up: 1h05m09s gives "01:05:09", while 4m03s gives
			// "04:03".
			if (remainingTime.TotalHours >= 1)
				return string.Format("{0:00}:{1:00}:{2:00}", (int)remainingTime.TotalHours, remainingTime.Minutes,
					remainingTime.Seconds);
			return string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
		}

		/// <summary>
		/// Gives the same value as GetRemainingSeconds; JSON writing uses it so the value is stored
		/// as seconds remaining.
		/// </summary>
		internal int ToInt()
		{
			return (int) (DateTime - DateTime.Now).TotalSeconds;
		}
	}
}
