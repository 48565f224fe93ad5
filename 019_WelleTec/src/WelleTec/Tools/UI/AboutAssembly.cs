/*
 * Builds a text block of assembly details and shows it beside an image. Each setter of Assembly,
 * EnabledInfo and Title rebuilds the label through UpdateInfo. UpdateInfo keeps a line only when
 * its flag is set in EnabledInfo and its value is not empty. Title falls back to the assembly's
 * title attribute. The static GetApplicationVersionText reuses the same file-version lookup for
 * the running program.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Shows an image beside the details of an assembly chosen by EnabledInfo (title, version,
	/// copyright, cultures...). Title starts as the assembly's title and may be set by the host.
	/// </summary>
	public class AboutAssembly : UserControl
	{
		private readonly PictureBox picture = new PictureBox();
		private readonly Label labelInfo = new Label();
		private Assembly assembly;
		private string title;
		private AboutAssemblyInfo enabledInfo = AboutAssemblyInfo.All;

		public AboutAssembly()
		{
			picture.Dock = DockStyle.Left;
			// AutoSize gives the picture box the image's size, so the left strip is exactly as
			// wide as the image.
			picture.SizeMode = PictureBoxSizeMode.AutoSize;
			labelInfo.Dock = DockStyle.Fill;
			// The label is added before the picture, so the picture, later in the collection, is
			// docked to the left first. The Fill label then takes only the space that remains
			// instead of lying under the picture.
			Controls.Add(labelInfo);
			Controls.Add(picture);
			Name = "AboutAssembly";
		}

		public Assembly Assembly
		{
			get { return assembly; }
			set { assembly = value; UpdateInfo(); }
		}

		public Image Image
		{
			get { return picture.Image; }
			set { picture.Image = value; }
		}

		public AboutAssemblyInfo EnabledInfo
		{
			get { return enabledInfo; }
			set { enabledInfo = value; UpdateInfo(); }
		}

		public string Title
		{
			// The explicit title wins, then the assembly's title attribute, then an empty string.
			// Setting Title to null brings the fallback back.
			get { return title ?? Attribute<AssemblyTitleAttribute>(assembly, a => a.Title) ?? ""; }
			set
			{
				title = value;
				UpdateInfo();
				// The event fires after the label already shows the new title.
				if (TitleChanged != null)
					TitleChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler TitleChanged;

		/// <summary>
		/// "Name version x.y.z.w" for the running program, e.g. for a wizard's version link.
		/// </summary>
		public static string GetApplicationVersionText(string applicationShortName)
		{
			Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
			return string.Format("{0} version {1}", applicationShortName, FileVersion(entry));
		}

		private static string FileVersion(Assembly a)
		{
			// The file version attribute is preferred; without it the assembly version is used.
			return Attribute<AssemblyFileVersionAttribute>(a, v => v.Version) ?? a.GetName().Version.ToString();
		}

		private static string Attribute<T>(Assembly a, Func<T, string> value) where T : System.Attribute
		{
			// A null assembly or a missing attribute yields null instead of throwing, so callers
			// can chain ?? fallbacks.
			T attribute = a == null ? null : (T)System.Attribute.GetCustomAttribute(a, typeof(T));
			return attribute == null ? null : value(attribute);
		}

		private void UpdateInfo()
		{
			StringBuilder text = new StringBuilder();
			Add(text, AboutAssemblyInfo.Title, Title);
			if (assembly != null)
			{
				Add(text, AboutAssemblyInfo.Description, Attribute<AssemblyDescriptionAttribute>(assembly, a => a.Description));
				Add(text, AboutAssemblyInfo.Company, Attribute<AssemblyCompanyAttribute>(assembly, a => a.Company));
				Add(text, AboutAssemblyInfo.Product, Attribute<AssemblyProductAttribute>(assembly, a => a.Product));
				Add(text, AboutAssemblyInfo.Copyright, Attribute<AssemblyCopyrightAttribute>(assembly, a => a.Copyright));
				Add(text, AboutAssemblyInfo.Trademark, Attribute<AssemblyTrademarkAttribute>(assembly, a => a.Trademark));
				Add(text, AboutAssemblyInfo.Culture, assembly.GetName().CultureInfo.DisplayName);
				// The "Version " prefix keeps this line from ever being empty, so only its flag
				// decides whether it appears.
				Add(text, AboutAssemblyInfo.FileVersion, "Version " + FileVersion(assembly));
			}
			Add(text, AboutAssemblyInfo.CurrentCulture, CultureInfo.CurrentCulture.DisplayName);
			Add(text, AboutAssemblyInfo.CurrentUICulture, CultureInfo.CurrentUICulture.DisplayName);
			labelInfo.Text = text.ToString();
		}

		private void Add(StringBuilder text, AboutAssemblyInfo info, string value)
		{
			if ((enabledInfo & info) != 0 && !string.IsNullOrEmpty(value))
				text.AppendLine(value);
		}
	}
}
