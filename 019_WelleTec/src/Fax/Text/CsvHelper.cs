using System.Collections.Generic;
using System.Text;

namespace Fax.Text
{
    /// <summary>
    /// Uses a new line to split the content then a comma to split the values.
    /// </summary>
    public class CsvHelper
    {
        /// <summary>
        /// Parse a comma seperated value.
        /// </summary>
        public static List<string> ParseCsv(IEnumerable<char> record)
        {
            // Quotes toggle the quoted state and are stripped from values, so an escaped pair ""
            // inside a quoted field disappears completely.
            var values = new List<string>();
            bool isInDoubleQuoteContext = false;
            StringBuilder sb = new StringBuilder();
            foreach (char letter in record)
            {
                //is it enclosed in double quote or has a comma
                if (letter == '\"')
                {
                    isInDoubleQuoteContext = !isInDoubleQuoteContext;
                }
                if (letter == ',')
                {
                    if (!isInDoubleQuoteContext)
                    {
                        // The builder is cleared after each value so it can be reused; an empty
                        // field yields an empty string.
                        values.Add(sb.Replace("\"", string.Empty).ToString());
                        sb.Remove(0, sb.Length);
                        continue;
                    }
                    sb.Append(letter);
                }
                else
                {
                    sb.Append(letter);
                }
            }
            // The last value is always added, so empty input returns one empty string and a
            // trailing comma adds an empty value at the end.
            values.Add(sb.Replace("\"", string.Empty).ToString());
            return values;
        }

        /// <summary>
        /// Appends a value and optionally a comma.
        /// </summary>
        /// <param name="output">The string builder to append to.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="addComma">Indicates if a comma should be added as well.</param>
        public static void AppendValue(StringBuilder output, string value, bool addComma = true)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Values containing a comma or an odd number of quotes are quoted with their quotes
                // doubled, so ParseCsv keeps the comma inside the field and does not stay in the
                // quoted state. Quotes are passed through otherwise, and ParseCsv drops them when
                // reading back.
                bool oddQuotes = value.Split('"').Length % 2 == 0;
                output.Append(value.Contains(",") || oddQuotes ? string.Format("\"{0}\"", value.Replace("\"", "\"\"")) : value);
            }
            // Null or empty values still get the separator, so the column positions stay aligned.
            if (addComma) output.Append(",");
        }
        public static void AppendValue(StringBuilder output, object value, bool addComma = true)
        {
            AppendValue(output, value != null ? value.ToString() : string.Empty, addComma);
        }
    }
}
