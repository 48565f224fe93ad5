using System.Windows.Forms;

namespace DBPurge
{
	/// <summary>
	/// Summary description for Options.
	/// </summary>
	public class Options : System.Windows.Forms.UserControl
	{
		#region Member variables
		/// <summary>
		/// Stays null until a caller assigns CurCI. FaxesOptions passes it on to the add-users
		/// dialog.
		/// </summary>
		private WelleTec.Api.Client.ConnectionInfo m_CurCI;
		private string m_strTitle;
		#endregion

		#region Constructors
		// Prevent the default constructor from being used
		private Options()
		{
		}

		public Options(string strTitle)
		{
			// Initialize member variables
			this.m_strTitle = strTitle;
		}

		#endregion

		#region Public Properties
		public WelleTec.Api.Client.ConnectionInfo CurCI
		{
			get { return this.m_CurCI; }
			set { this.m_CurCI = value; }
		}

		/// <summary>
		/// Read-only, fixed by the constructor.
		/// </summary>
		public string Title
		{
			get { return this.m_strTitle; }
		}
		#endregion
	}
}
