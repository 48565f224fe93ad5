using System.Collections.Generic;
using System.Text;

namespace Fax.Text
{
	/// <summary>
	/// Provides helper methods for working with CSVs.
	/// </summary>
	public class CsvHelper
	{
		/// <summary>
		/// Parses the CSV.
		/// </summary>
		/// <param name="record">The record.</param>
		/// <returns></returns>
		public static List<string> ParseCsv(IEnumerable<char> record)
		{
			var list = new List<string>();
			bool quoteIsOpen = false;
			StringBuilder sb = new StringBuilder();

			foreach (char ch in record)
			{
				if (ch == '"')
				{
					// A quote toggles the quoted state, so a doubled quote "" opens and then
					// closes again, and its characters are removed at the end.
					quoteIsOpen = !quoteIsOpen;
				}

				if (ch == ',')
				{
					if (quoteIsOpen == false)
					{
						// add string and clear
						list.Add(sb.Replace("\"", string.Empty).ToString());
						sb.Remove(0, sb.Length);
					}
					else
					{
						sb.Append(ch);
					}
				}
				else
				{
					sb.Append(ch);
				}
			}

			// add last string
			list.Add(sb.Replace("\"", string.Empty).ToString());
			return list;
		}

		/// <summary>
		/// Appends the value.
		/// </summary>
		/// <param name="output">The output.</param>
		/// <param name="value">The value.</param>
		/// <param name="addComma">if set to <c>true</c> [add comma].</param>
		public static void AppendValue(StringBuilder output, string value, bool addComma = true)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// a quoted value gets its quotes doubled, so ParseCsv keeps its commas and does not stay quoted
				bool oddQuotes = value.Split('"').Length % 2 == 0;
				output.Append(value.Contains(",") || oddQuotes ? string.Format("\"{0}\"", value.Replace("\"", "\"\"")) : value);
			}
			if (addComma)
				output.Append(",");
		}
		/// <summary>
		/// Appends the value.
		/// </summary>
		/// <param name="output">The output.</param>
		/// <param name="value">The value.</param>
		/// <param name="addComma">if set to <c>true</c> [add comma].</param>
		public static void AppendValue(StringBuilder output, object value, bool addComma = true)
		{
			AppendValue(output, value != null ? value.ToString() : "", addComma);
		}
	}
}
