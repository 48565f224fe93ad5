namespace Fax.Text
{
	using System;
	using System.Text;
	using System.Web;

	/// <summary>
	/// Accumulates HTML in a string buffer. Append, AppendFormat, AppendTableRow,
	/// AppendTableRowData and AppendLink insert text unencoded; use EncodeLiteralText for untrusted
	/// values.
	/// </summary>
	public class HtmlBuilder
	{
		/// <summary>
		/// Creates a new instance of the <see cref="HtmlBuilder"/> class.
		/// </summary>
		public HtmlBuilder(bool fragment = false)
		{
			// A fragment omits the html and body wrapper in ToString.
			this.fragment = fragment;
		}

		/// <summary>
		/// Appends literal text to the HTML content.
		/// </summary>
		/// <param name="text">The text to be appended.</param>
		public void Append(string text)
		{
			builder.Append(text);
		}

		/// <summary>
		/// Appends formatted text to the HTML content.
		/// </summary>
		/// <param name="format">The composite format text to be appended.</param>
		/// <param name="parms">The paramters to the formatted text.</param>
		public void AppendFormat(string format, params object[] parms)
		{
			builder.AppendFormat(format, parms);
		}

		/// <summary>
		/// Appends an HTML line to the HTML content.
		/// </summary>
		/// <param name="line">The text to be appended as a line to the content.</param>
		public void AppendLine(string line)
		{
			builder.AppendFormat("{0}<br/>\n", line);
		}

		/// <summary>
		/// Appends an HTML table row to the HTML content.
		/// </summary>
		/// <param name="row">The text to be appended as a table row.</param>
		public void AppendTableRow(string row)
		{
			builder.AppendFormat("<tr>{0}</tr>\n", row);
		}

		/// <summary>
		///  Appends table data to the HTML content as an additional row.
		/// </summary>
		public void AppendTableRowData(params object[] data)
		{
			builder.Append("<tr>");
			foreach (var d in data)
				builder.AppendFormat("<td>{0}</td>", d);
			builder.AppendLine("</tr>");
		}

		/// <summary>
		///  Appends a hyper link. Note: The href attribute is not encoded and thus should not be populated with untrusted values.
		/// </summary>
		/// <param name="href">Location of space such as typically a URL for the browser to navigate to when the link is clicked.</param>
		/// <param name="content">Content of the hyperlink.</param>
		public void AppendLink(string href, string content)
		{
			builder.AppendFormat("<a href=\"{0}\">{1}</a>", href, content);
		}

		/// <summary>
		/// Converts the HTML content to a string.
		/// </summary>
		/// <returns>A string representing the HTML content.</returns>
		public override string ToString()
		{
			if (!fragment)
				return string.Format("<html><body>{0}</body></html>", builder);

			return builder.ToString();
		}

		/// <summary>
		/// Encode a literal string to be included as HTML text.
		/// </summary>
		/// <param name="text">The literal text to be encoded.</param>
		/// <returns>The encoded text.</returns>
		public static string EncodeLiteralText(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		/// <summary>
		/// Opens an HTML element that changes the font color.
		/// </summary>
		/// <param name="color">The HTML color.</param>
		/// <returns>An IDisposable instance that closes the HTML element.</returns>
		public IDisposable SetColor(string color)
		{
			// The color is inserted unquoted, so it must not contain spaces or quotes.
			return OpenAutoCloseElement(string.Format("<font color={0}>", color), "</font>");
		}

		/// <summary>
		/// Opens an HTML element.
		/// </summary>
		/// <param name="openElement">The text for opening the HTML element.</param>
		/// <param name="closeElement">The text for closing the HTML element.</param>
		/// <returns>An IDisposable instance that closes the HTML element.</returns>
		public IDisposable OpenAutoCloseElement(string openElement, string closeElement)
		{
			Append(openElement);
			// Nesting depends on disposal order. Disposing out of order produces misnested tags.
			return new AutoCloseElement(() => builder.Append(closeElement));
		}

		/// <summary>
		/// A wrapper class that represents an object that closes an HTML element when disposed.
		/// </summary>
		public class AutoCloseElement : IDisposable
		{
			/// <summary>
			/// Creates a new instance of the <see cref="AutoCloseElement"/> class.
			/// </summary>
			/// <param name="closeAction">The action to be performed when the <see cref="Dispose"/> is called.</param>
			public AutoCloseElement(Action closeAction)
			{
				this.closeAction = closeAction;
			}

			/// <summary>
			/// Disposes the <see cref="AutoCloseElement"/>.
			/// </summary>
			public void Dispose()
			{
				closeAction();
			}

			/// <summary>
			/// Private reference to the action to be executed when <see cref="Dispose"/> is called.
			/// </summary>
			private readonly Action closeAction;
		}

		private readonly bool fragment;
		private readonly StringBuilder builder = new StringBuilder();
	}
}
