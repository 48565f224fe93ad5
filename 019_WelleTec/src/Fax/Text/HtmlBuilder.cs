/*
 * Accumulates HTML in a StringBuilder through append helpers and wraps the result in html and body
 * tags unless built as a fragment. Text is appended exactly as given, so literal text needs
 * EncodeLiteralText first. SetColor and OpenAutoCloseElement write an opening tag at once and
 * return an object whose Dispose writes the closing tag, meant for a using block.
 */
using System;
using System.Text;
using System.Web;

namespace Fax.Text
{
	public class HtmlBuilder
	{
		readonly bool fragment;
		readonly StringBuilder builder = new StringBuilder();

		public HtmlBuilder(bool fragment = false)
		{
			this.fragment = fragment;
		}

		public void Append(string text)
		{
			builder.Append(text);
		}

		public void AppendFormat(string format, params object[] parms)
		{
			builder.AppendFormat(format, parms);
		}

		public void AppendLine(string line)
		{
			builder.AppendFormat("{0}<br/>\n", line);
		}

		public void AppendTableRow(string row)
		{
			builder.AppendFormat("<tr>{0}</tr>\n", row);
		}

		/// <summary>
		/// Each value goes through its ToString inside a td. The row ends with Environment.NewLine
		/// via StringBuilder.AppendLine, whereas AppendLine and AppendTableRow end with "\n".
		/// </summary>
		public void AppendTableRowData(params object[] data)
		{
			builder.Append("<tr>");
			foreach (object datum in data)
				builder.AppendFormat(@"<td>{0}</td>", datum);
			builder.AppendLine("</tr>");
		}

		public void AppendLink(string href, string content)
		{
			builder.AppendFormat(@"<a href=""{0}"">{1}</a>", href, content);
		}

		public override string ToString()
		{
			return fragment ? builder.ToString() : string.Format(@"<html><body>{0}</body></html>", builder);
		}

		public static string EncodeLiteralText(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		public IDisposable SetColor(string color)
		{
			return OpenAutoCloseElement(string.Format(@"<font color={0}>", color), @"</font>");
		}

		public IDisposable OpenAutoCloseElement(string openElement, string closeElement)
		{
			Append(openElement);
			// The closing tag goes wherever the builder ends when Dispose runs, so nested using
			// blocks close in reverse order.
			return new AutoCloseElement(() => builder.Append(closeElement));
		}

		public class AutoCloseElement : IDisposable
		{
			readonly Action closeAction;

			public AutoCloseElement(Action closeAction)
			{
				this.closeAction = closeAction;
			}

			public void Dispose()
			{
				closeAction();
			}
		}
	}
}
