using System;
using System.IO;
using System.Windows.Forms;
using WelleTec;

namespace CommonInstall
{
	/// <summary>
	/// Started by <see cref="GlobalAppStart"/>: runs the setup wizard and returns its exit code.
	/// </summary>
	public class CommonInstallStart : IGlobalAppStart
	{
		public int Main(string[] args)
		{
			Application.EnableVisualStyles();
			string logFile = Path.Combine(Path.GetTempPath(), "WelleTec Setup.log");
			return new CommonInstallManager(args).Run(logFile, "CommonInstall", "WelleTec Setup");
		}
	}
}
