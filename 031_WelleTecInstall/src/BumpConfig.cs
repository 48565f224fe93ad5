/*
 * Looks for an OEM zip under the source folder and only logs whether it is there. It then loads a
 * native configuration library from the install folder's Shared Files and calls its BumpExpiration
 * export. In simulate mode it only logs the call it would make. Failures are logged as errors
 * rather than thrown, and Install returns true on every path, so callers cannot learn the outcome
 * from the return value.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Localization;

namespace WelleTec.Install
{
	internal class BumpConfig
	{
		#region Variables
	
		private static Localizer loc = new Localizer();
		private static Localizer locAdmin = new Localizer();

		#endregion

		#region DLLImports

		/// <summary>
		/// The import names the library by file name alone, and Install calls it only after loading
		/// that file from Shared Files gives a non-zero handle.
		/// </summary>
		[DllImport("WelleTec.Configuration.Native.dll",EntryPoint="BumpExpiration",CallingConvention=CallingConvention.StdCall)]
		public static extern int BumpExpiration();

		#endregion
	
		
		#region Functions

		public bool Install(string installFolder, string SourcePath, bool simulate, EzTrace traceLog)
		{
			string sFCS = Path.Combine(SourcePath, @"OEM\oem.zip");
			if (File.Exists(sFCS))
			{
				traceLog.Verbose("Oem zip file found: " + sFCS);
			}
			else
			{
				traceLog.Verbose("Oem zip file not found: " + sFCS);
			}
			
			string bumpConfigPath = Path.Combine(installFolder, @"Shared Files\WelleTec.Configuration.Native.dll");
			if (!simulate)
			{
				if (File.Exists(bumpConfigPath))
				{
					IntPtr handle = IntPtr.Zero;
					DllUtils.LoadLibrary(bumpConfigPath, ref handle);
					if (handle != IntPtr.Zero)
					{
						int retVal = BumpExpiration();

						// A zero result counts as success; any other value is written to the log
						// as the error code.
						if (retVal != 0)
						{
							traceLog.Error("Failed to bump expiration: " + retVal);
						}
					}
					else
					{
						traceLog.Error("Failed to load native config library.");
					}
				}
				else
				{
					traceLog.Error(string.Format("Failed to find native configuration library: {0}", bumpConfigPath));
				}
			}
			else
			{
				//SIMULATION!!!!!
				traceLog.Verbose(string.Format("Simulating call to: {0}", bumpConfigPath));
			}

			return true;
		}

		#endregion
	}
}
