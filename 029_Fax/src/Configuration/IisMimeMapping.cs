/*
 * Extension and MIME type pair written into an IIS staticContent entry.
 */
namespace Fax.Configuration
{
	public class IisMimeMapping
	{
		#region Properties

		public string Extension
		{
			get;
			set;
		}

		public string MimeType
		{
			get;
			set;
		}

		#endregion Properties
	}
}
