/*
 * Turns a TimeSpan into text in two ways. FormatMinimal drops leading units whose total is under
 * one, prints the first remaining unit as its whole total and the rest zero-padded, then appends a
 * unit suffix chosen from the flags left over. Format prints each requested unit at a fixed width,
 * skipping days, milliseconds and microseconds when they are zero. Both string overloads turn a
 * format string into component flags first.
 */
using System;
using System.Linq;
using System.Text;

namespace Fax.Text
{
	public static class TimeSpanFormatter
	{
		/// <summary>
		/// The first unit printed carries its full total, so 90 minutes with Minutes|Seconds prints
		/// "90". A requested unit that would lead with a total under one is cleared from
		/// components, and the flags left over later decide the suffix.
		/// </summary>
		private static void FormatComponent(StringBuilder builder, int componentValue, double totalValue, ref TimeComponents components, TimeComponents thisComponent, int minDigits, string precedingDelimiter)
		{
			if ((components & thisComponent) == TimeComponents.None)
				return;

			if (builder.Length > 0)
				builder.Append(precedingDelimiter + componentValue.ToString("D" + minDigits));
			else if (totalValue >= 1)
				builder.Append(((int)totalValue).ToString("D1"));
			else
				components &= ~thisComponent;
		}

		/// <summary>
		/// Tracing 1.5 seconds with All: days, hours and minutes are cleared, seconds gives "1",
		/// milliseconds adds ".500", microseconds is zero and skipped, and the flags left select "
		/// sec", giving "1.500 sec".
		/// </summary>
		public static string FormatMinimal(TimeSpan time, TimeComponents components)
		{
			var builder = new StringBuilder();
			FormatComponent(builder, time.Days, time.TotalDays, ref components, TimeComponents.Days, 1, string.Empty);
			FormatComponent(builder, time.Hours, time.TotalHours, ref components, TimeComponents.Hours, 2, ".");
			FormatComponent(builder, time.Minutes, time.TotalMinutes, ref components, TimeComponents.Minutes, 2, ":");
			FormatComponent(builder, time.Seconds, time.TotalSeconds, ref components, TimeComponents.Seconds, 2, ":");
			FormatComponent(builder, time.Milliseconds, time.TotalMilliseconds, ref components, TimeComponents.Milliseconds, 3, ".");

			var microseconds = ((time.TotalMilliseconds * 1000) % 1000);
			// Microseconds are also tried when nothing has printed yet, so 0.25 ms ends as "250
			// us"; the added .5 rounds the leading total.
			if (microseconds != 0 || builder.Length == 0)
				FormatComponent(builder, (int)microseconds, time.TotalMilliseconds * 1000 + .5, ref components, TimeComponents.Microseconds, 3, (components & ~(TimeComponents.Microseconds)) == TimeComponents.Milliseconds ? "." : (components & TimeComponents.Milliseconds) == TimeComponents.None ? ".000" : "");

			if (components == TimeComponents.Microseconds)
				builder.Append(" us");
			else if ((components & ~(TimeComponents.Microseconds)) == TimeComponents.Milliseconds)
				builder.Append(" ms");
			else if ((components & ~(TimeComponents.Milliseconds | TimeComponents.Microseconds)) == TimeComponents.Seconds)
				builder.Append(" sec");
			// anything else is just plain 'ol time (e.g. 00:00:00.000)

			if (builder.Length == 0)
				builder.Append('0');

			return builder.ToString();
		}

		public static string FormatMinimal(TimeSpan time, string format)
		{
			return FormatMinimal(time, FormatToComponents(format));
		}

		/// <summary>
		/// Each recognized letter adds a flag ('M' for minutes, 'm' for milliseconds), and other
		/// characters are ignored. A string with none of these letters means All.
		/// </summary>
		private static TimeComponents FormatToComponents(string format)
		{
			var components = TimeComponents.None;
			foreach (char c in format)
			{
				switch (c)
				{
					case 'd': components |= TimeComponents.Days; break;
					case 'h': components |= TimeComponents.Hours; break;
					case 'M': components |= TimeComponents.Minutes; break;
					case 's': components |= TimeComponents.Seconds; break;
					case 'm': components |= TimeComponents.Milliseconds; break;
					case 'u': components |= TimeComponents.Microseconds; break;
				}
			}

			if (components == TimeComponents.None)
				return TimeComponents.All;

			return components;
		}

		public static string Format(TimeSpan elapsed, TimeComponents components)
		{
			var builder = new StringBuilder();
			if (elapsed.Days != 0 && (components & TimeComponents.Days) != 0)
				builder.Append(elapsed.Days);

			if ((components & TimeComponents.Hours) != 0)
			{
				if (builder.Length > 0) builder.Append('.');
				builder.AppendFormat("{0:D2}", elapsed.Hours);
			}

			if ((components & TimeComponents.Minutes) != 0)
			{
				if (builder.Length > 0) builder.Append(':');
				builder.AppendFormat("{0:D2}", elapsed.Minutes);
			}

			if ((components & TimeComponents.Seconds) != 0)
			{
				if (builder.Length > 0) builder.Append(':');
				builder.AppendFormat("{0:D2}", elapsed.Seconds);
			}

			if (elapsed.Milliseconds != 0 && (components & TimeComponents.Milliseconds) != 0)
			{
				if (builder.Length > 0) builder.Append('.');
				builder.AppendFormat("{0:D3}", elapsed.Milliseconds);
			}

			var microseconds = ((elapsed.TotalMilliseconds * 1000) % 1000);
			// When milliseconds were not printed, ".000" keeps the microsecond digits in their
			// place, as in "00:00:01.000250"; otherwise they follow the milliseconds directly.
			if (microseconds != 0 && (components & TimeComponents.Microseconds) != 0)
			{
				if (builder.Length > 0)
					if ((components & TimeComponents.Milliseconds) == 0 || elapsed.Milliseconds == 0)
						builder.Append(".000");

				builder.AppendFormat("{0:D3}", (int)(microseconds + .5));
			}

			return builder.ToString();
		}

		public static string Format(TimeSpan elapsed, string format)
		{
			return Format(elapsed, FormatToComponents(format));
		}
	}
}
