using System.Drawing;
using System.Runtime.InteropServices;
using Fax.Storage;

namespace Fax.Configuration
{
	/// <summary>
	/// Default OEM info is generic and out-of-box usable (as intended).
	/// </summary>
	internal sealed class DefaultOemInfoProvider : IOemInfoProvider
	{
		/// <summary>
		/// The singleton component.
		/// </summary>
		private readonly IOemInfo info = new DefaultOemInfo();

		/// <summary>
		/// Default <see cref="IOemInfo"/>.
		/// </summary>
		sealed class DefaultOemInfo : IOemInfo
		{
			/// <summary>
			/// Default constructor that sets generic defaults for icon and bitmap data.
			/// </summary>
			public DefaultOemInfo()
			{
				// Builds a 32x32 image of three overlapping circles as the default icon and logo.
				Bitmap bitmap;
				Icon icon;
				try
				{
					// Getting the icon -> http://support.microsoft.com/kb/318876
					bitmap = new Bitmap(32, 32);
					using (Graphics g = Graphics.FromImage(bitmap))
					{
						// draw three circles
						var colors = new[] { Color.CornflowerBlue, Color.ForestGreen, Color.Firebrick };
						for (int index = 0; index < colors.Length; index++)
						{
							// The diameter is half the width, 16 pixels; the offsets are
							// index*16/3, giving 0, 5 and 10.
							int dia = bitmap.Width / 2;
							// The brushes are not disposed.
							g.FillEllipse(new SolidBrush(colors[index]), index * dia / colors.Length, index * dia / colors.Length, dia, dia);
						}
					}
					// The HICON from GetHicon is not destroyed here, so it lives as long as the
					// process.
					icon = Icon.FromHandle(bitmap.GetHicon());
				}
				catch (ExternalException)
				{
					// Sometimes this bleeds over, e.g. GDI+ not available, bad handle, etc. Default to nothing then.
					icon = null;
					bitmap = null;
				}

				ServiceIcon = new SerializableIcon { Data = icon };
				SmallLogo = new SerializableBitmap { Data = bitmap };
			}

			public string Copyright { get { return "© 2010 by AlraVia Corporation. All rights reserved."; } }
			public string Publisher { get { return "AlraVia Corporation"; } }
			public string EventLogName { get { return "AlraVia"; } }
			public string ProductName { get { return "Unnamed Product"; } }
			public string ProductNameShort { get { return "Unnamed Product"; } }

			/// <summary>
			/// Uses generic folder name of "Unnamed Product".
			/// </summary>
			public string DefaultProductFolder { get { return "Unnammed Product"; } }
			public string DefaultProgramGroup { get { return "Unnamed Product"; } }
			public string KnowledgeBaseUrl { get { return "http://www.alravia.com"; } }
			public SerializableIcon ServiceIcon { get; private set; }
			public SerializableBitmap SmallLogo { get; private set; }
		}

		#region IOemInfoProvider Members

		public IOemInfo Info
		{
			get { return this.info; }
		}

		public IOemInfo SafeInfo
		{
			get { return this.info; }
		}

		/// <summary>
		/// Always true, since the information is built once in the field initializer.
		/// </summary>
		public bool AlreadyGotInfo
		{
			get { return true; }
		}

		/// <summary>
		/// Nothing to clear, because the information is fixed.
		/// </summary>
		public void ClearCache()
		{ }

		public string GetSafeOemEventLogName()
		{
			return this.info.EventLogName;
		}

		public string GetSafeOemEventSourceName()
		{
			return this.info.ProductName;
		}

		#endregion
	}
}
