namespace Fax.Text
{
    using System;
    using System.Text;

    /// <summary>Provides methods to format a TimeSpan structure to a string.</summary>
    public static class TimeSpanFormatter
    {
        /// <summary>Format a TimeSpan minimally</summary>
        /// <param name="time">Time to format</param>
        /// <param name="components">Components to use</param>
        /// <returns>Formatted string</returns>
        public static string FormatMinimal(TimeSpan time, TimeComponents components)
        {
            // Leading zero components are dropped; the first component shown carries its whole
            // total, so 1 day 2 hours with components Hours|Minutes prints "26:00" rather than
            // "02:00".
            var result = new StringBuilder();
            FormatComponent(result, time.Days, time.TotalDays, ref components, TimeComponents.Days, 1, string.Empty);
            FormatComponent(result, time.Hours, time.TotalHours, ref components, TimeComponents.Hours, 2, ".");
            FormatComponent(result, time.Minutes, time.TotalMinutes, ref components, TimeComponents.Minutes, 2, ":");
            FormatComponent(result, time.Seconds, time.TotalSeconds, ref components, TimeComponents.Seconds, 2, ":");
            FormatComponent(result, time.Milliseconds, time.TotalMilliseconds, ref components, TimeComponents.Milliseconds, 3, ".");
            // Fractional microseconds within the current millisecond, e.g. 1.2345 ms gives 234.5
            // before truncation.
            var totalUs = time.TotalMilliseconds * 1000 % 1000;
            if (totalUs != 0 || result.Length == 0)
            {
                // The delimiter is "." only when milliseconds are the sole other component still
                // shown, so "1.234" reads as milliseconds; otherwise the digits are appended
                // directly after the millisecond digits, or after ".000" when milliseconds are not shown.
                FormatComponent(result, (int)totalUs, time.TotalMilliseconds * 1000 + 0.5, ref components, TimeComponents.Microseconds, 3, (components & ~TimeComponents.Microseconds) == TimeComponents.Milliseconds ? "." : (components & TimeComponents.Milliseconds) == 0 ? ".000" : string.Empty);
            }

            // The unit suffix is picked from the components left after FormatComponent has cleared
            // the empty leading ones, so 0.5 seconds with All becomes "500 ms".
            if (components == TimeComponents.Microseconds)
            {
                result.Append(" us");
            }
            else
            if ((components & ~TimeComponents.Microseconds) == TimeComponents.Milliseconds)
            {
                result.Append(" ms");
            }
            else
            if ((components & ~(TimeComponents.Microseconds | TimeComponents.Milliseconds)) == TimeComponents.Seconds)
            {
                result.Append(" sec");
            }

            // A zero span with every leading component empty leaves the builder blank, so a bare
            // "0" is returned.
            if (result.Length == 0)
            {
                result.Append('0');
            }

            return result.ToString();
        }

        /// <summary>Format a TimeSpan minimally</summary>
        /// <param name="time">Time to format</param>
        /// <param name="format">Time display format</param>
        /// <returns>Formatted string</returns>
        public static string FormatMinimal(TimeSpan time, string format)
        {
            var components = FormatToComponents(format);
            return FormatMinimal(time, components);
        }

        /// <summary>Conversion from a time display format to its respective components</summary>
        /// <param name="format">Time display format</param>
        /// <returns>Display format components</returns>
        private static TimeComponents FormatToComponents(string format)
        {
            // Letters are case sensitive: 'M' is minutes and 'm' is milliseconds; any other
            // character is ignored.
            var components = (TimeComponents)0;
            foreach (var c in format)
            {
                switch (c)
                {
                    case 'd': components |= TimeComponents.Days; break;
                    case 'M': components |= TimeComponents.Minutes; break;
                    case 'h': components |= TimeComponents.Hours; break;
                    case 's': components |= TimeComponents.Seconds; break;
                    case 'm': components |= TimeComponents.Milliseconds; break;
                    case 'u': components |= TimeComponents.Microseconds; break;
                }
            }

            if (components != 0)
            {
                return components;
            }

            // A format with no recognized letter selects every component instead of producing an
            // empty string.
            return TimeComponents.All;
        }

        /// <summary>Format the TimeSpan structure to a String</summary>
        /// <param name="elapsed">Time span structure to be converted</param>
        /// <param name="components">Display format components</param>
        public static string Format(TimeSpan elapsed, TimeComponents components)
        {           
            var result = new StringBuilder();
            // Days and milliseconds are only written when non-zero, while hours, minutes and
            // seconds are always written when selected.
            if (elapsed.Days != 0 && (components & TimeComponents.Days) != 0)
            {
                result.Append(elapsed.Days);
            }

            if ((components & TimeComponents.Hours) != 0)
            {
                if (result.Length > 0)
                {
                    result.Append('.');
                }

                result.AppendFormat("{0:D2}", elapsed.Hours);
            }

            if ((components & TimeComponents.Minutes) != 0)
            {
                if (result.Length > 0)
                {
                    result.Append(':');
                }

                result.AppendFormat("{0:D2}", elapsed.Minutes);
            }

            if ((components & TimeComponents.Seconds) != 0)
            {
                if (result.Length > 0)
                {
                    result.Append(':');
                }

                result.AppendFormat("{0:D2}", elapsed.Seconds);
            }

            if (elapsed.Milliseconds != 0 && (components & TimeComponents.Milliseconds) != 0)
            {
                if (result.Length > 0)
                {
                    result.Append('.');
                }

                result.AppendFormat("{0:D3}", elapsed.Milliseconds);
            }

            var totalUs = elapsed.TotalMilliseconds * 1000 % 1000;
            if (totalUs != 0 && (components & TimeComponents.Microseconds) != 0)
            {
                if (result.Length > 0)
                {
                    // ".000" pads the missing millisecond digits so the microseconds land in the
                    // right place, e.g. "00:00:05.000250".
                    if ((components & TimeComponents.Milliseconds) == 0 || elapsed.Milliseconds == 0)
                    {
                        result.Append(".000");
                    }
                }

                // Rounds to the nearest microsecond; a fraction of 999.6 would print "1000".
                result.AppendFormat("{0:D3}", (int)(totalUs + 0.5));
            }

            return result.ToString();  
        }

        /// <summary>Format the TimeSpan structure to a String</summary>
        /// <param name="elapsed">Time span structure to be converted</param>
        /// <param name="format">Format that will be used to convert the TimeSpan structure</param>
        public static string Format(TimeSpan elapsed, string format)
        { 
            var components = FormatToComponents(format);
            return Format(elapsed, components);
        }

        /// <summary>Appends a TimeSpan component to the passed stringbuilder, or removes it from the display components when it has nothing to show</summary>
        /// <param name="builder">StringBuilder to be modified</param>
        /// <param name="componentValue">Component value to be inserted</param>
        /// <param name="totalValue">Total value of the entire component</param>
        /// <param name="components">Display components</param>
        /// <param name="thisComponent">Current component being processed</param>
        /// <param name="minDigits">Minimum digits allowed in the component</param>
        /// <param name="precedingDelimiter">Delimiter that should be placed before the component, if not a starting component</param>
        private static void FormatComponent(StringBuilder builder, int componentValue, double totalValue, ref TimeComponents components, TimeComponents thisComponent, int minDigits, string precedingDelimiter)
        {
            if ((components & thisComponent) != 0)
            {
                // Once something has been written, later components are always padded to
                // minDigits, even when zero.
                if (builder.Length > 0)
                {
                    builder.Append(precedingDelimiter + componentValue.ToString("D" + minDigits));                        
                }
                else
                if (totalValue >= 1.0)
                {
                    // As the leading component its full total is written unpadded, e.g. 90 minutes
                    // as "90" when hours are not selected.
                    builder.Append(((int)totalValue).ToString("D1"));
                }
                else
                {
                    // Clearing the flag through the ref parameter is what lets the caller choose
                    // the unit suffix from what remains.
                    components &= ~thisComponent;
                }
            }
        }
    }
}
