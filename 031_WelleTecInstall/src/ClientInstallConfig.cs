/*
 * Static helpers for installing and removing the client. They rewrite client registry paths to
 * short form and rename Outlook's extend.dat in user profiles. They also create or delete the
 * FaxCtrl, MAPI and VIM fax printers, start the tray program and clear a viewer setting. Create
 * and convert methods wrap any failure in a new exception with a localized message and rethrow it.
 * Delete, rename and start methods log failures and carry on. Every message comes from one shared
 * Localizer, with an inline English default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Printer;
using WelleTec.Tools.Text;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace WelleTec.Install
{
	public static class ClientInstallConfig
	{
		#region DLLImports

		/// <summary>
		/// Takes a server name and a driver number and returns zero on success;
		/// CreateFaxCtrlPrinter always passes 0 as the driver number.
		/// </summary>
		[DllImport("rfp_hlp.dll", EntryPoint = "RFMSIAdd2", CallingConvention = CallingConvention.StdCall)]
		private static extern uint RFMSIAdd2( [In] string RFQueServer, int iPreferredDriver);

		#endregion

		#region Static Variables

		private static readonly Localizer loc = new Localizer();

		#endregion

		#region Functions

		public static void ConvertClientRegistryKeysToShortPaths(EzTrace trace)
		{
			try
			{
				// Each of these keys is rewritten through its default (unnamed) value, which is
				// the "" value name used below.
				string codesFileKey = @"\HKLM\SOFTWARE\WelleTec Client\CodesFile";
				string faxCtrlCmdKey = @"\HKLM\SOFTWARE\WelleTec Client\FaxCtrlCmd";
				string cpls1Key = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\WelleTec Client";
				string cpls2Key = @"\HKCU\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\WelleTec Client";

				string[] sfkeys = { codesFileKey, faxCtrlCmdKey, cpls1Key, cpls2Key };
				foreach (string skey in sfkeys)
				{
					// Keys that do not exist are skipped, so an install with none of them still
					// logs success.
					if (RegistryUtil.Exists(skey))
					{
						string existingPath = RegistryUtil.GetValue<string>(skey, "", "");
						string shortPath = PathUtils.ToShortPathName(existingPath);
						trace.Verbose(string.Format(loc.Get("ConvertKeyToShortPath", "Converting client registry key '{0}' from '{1}' to '{2}'."), skey, existingPath, shortPath));
						RegistryUtil.SetValue(skey, "", shortPath);
					}
				}

				trace.Info(loc.Get("ConvertToShortPathsSuccess", "Converted client registry keys to use short paths."));
			}
			catch (Exception ex)
			{
				// A failure on any key stops the loop, so keys later in the array keep their long
				// paths; the original exception is kept as the inner exception.
				throw new Exception(string.Format(loc.Get("ConvertToShortPathsFailure", "Failed to convert client registry keys to use short paths: {0}"), ex.Message), ex);
			}
		}

		/// <summary>
		/// Moves file to file plus "." plus ext, so "...\Outlook\extend.dat" with "bak" becomes
		/// "...\Outlook\extend.dat.bak". It returns true only when a move happened; a missing file
		/// or any error gives false, and errors are only logged at Info level.
		/// </summary>
		public static bool RenameExtendDatFile(EzTrace trace, string file, string ext)
		{
			bool ret = false;

			try
			{
				string srcFile = file;
				if (File.Exists(srcFile))
				{
					string dstFile = srcFile + "." + ext;

					trace.Info(string.Format(loc.Get("FoundExtendDat", "Found extend.dat: {0}, moving to: {1}"), srcFile, dstFile));

					// Any earlier backup is deleted first so the move does not fail on an existing
					// target, which makes repeated runs replace the old .bak.
					if (File.Exists(dstFile))
					{
						File.Delete(dstFile);
					}

					File.Move(srcFile, dstFile);
					ret = true;
				}
			}
			catch (Exception ex)
			{
				//silently ignore
				string msg = loc.Get("FailedRename", "Unable to find and rename extend.dat: {0}");
				msg = string.Format(msg, ex.Message);
				trace.Info(msg);
			}

			return ret;
		}

		/// <summary>
		/// Passes the boot drive as the install folder, so the scan covers C: only once.
		/// </summary>
		public static void RenameExtendDat(EzTrace trace)
		{
			RenameExtendDatUninstall(trace, @"c:\");
		}

		/// <summary>
		/// Scans each top-level profile under Users and under Documents and Settings, on the
		/// install folder's drive and on C:, and renames every extend.dat it finds. Errors while
		/// listing a profile root are swallowed, so an unreadable root skips only that root.
		/// </summary>
		public static void RenameExtendDatUninstall(EzTrace trace,string installFolder)
		{
			//
			//check for other outlook profiles on all drives in case WelleTec is installed not on the boot drive
			//

			//get the drive the install folder is on
			string iDrive = Path.GetPathRoot(installFolder);
			string bootDirve = Path.GetPathRoot(@"c:\");

			List<string> sysDrives = new List<string>();
			sysDrives.Add(iDrive);
			sysDrives.Add(bootDirve);

			bool sameDrive = false;
			// Roots are compared case-insensitively. For example "C:\" and "c:\" match, so only
			// one drive is scanned, while "D:\" and "c:\" give two passes.
			if (iDrive.ToLower().CompareTo(bootDirve.ToLower()) == 0)
			{
				sameDrive = true;
			}


			int cnt = 0;
			foreach (string sdrv in sysDrives)
			{
				// The list always holds two entries; when both roots are the same drive, the
				// second pass is skipped.
				if ((cnt > 0) && sameDrive)
				{
					break;
				}
				//try Vista
				string usersDir = Path.Combine(sdrv, @"Users");
				if (Directory.Exists(usersDir))
				{

					try
					{
						string[] dirs = Directory.GetDirectories(usersDir, "*", SearchOption.TopDirectoryOnly);
						foreach (string sdir in dirs)
						{
							string filePath = Path.Combine(sdir, @"AppData\Local\Microsoft\Outlook\extend.dat");

							RenameExtendDatFile(trace, filePath, "bak");
						}
					}
					catch
					{ }
				}

				//try xp
				usersDir = Path.Combine(sdrv, @"Documents and Settings");
				if (Directory.Exists(usersDir))
				{
					try
					{
						string[] dirs = Directory.GetDirectories(usersDir, "*", SearchOption.TopDirectoryOnly);
						foreach (string sdir in dirs)
						{
							string filePath = Path.Combine(sdir, @"Local Settings\Application Data\Microsoft\Outlook\extend.dat");

							RenameExtendDatFile(trace, filePath, "bak");
						}
					}
					catch
					{ }
				}
					
				cnt++;
			}
		}

		public static void DeleteFaxCtrlPrinter(EzTrace trace)
		{
			try
			{
				if (Printer.Exists("WelleTec Fax Printer"))
				{
					Printer.Delete("WelleTec Fax Printer");
				}
			}
			catch (Exception ex)
			{
				string msg = loc.Get("WelleTecFaxPrinterDeleteFailed", "Failed to delete WelleTecFax printer: {0}");
				msg = string.Format(msg, ex.Message);
				trace.Info(msg);
			}
		}

		/// <summary>
		/// The native helper must be found first. If the handle stays zero, the method throws
		/// without calling RFMSIAdd2.
		/// </summary>
		public static void CreateFaxCtrlPrinter(string welleTecServerName, EzTrace trace)
		{
			string fullName = "rfp_hlp.dll";
			IntPtr hMod = IntPtr.Zero;
			DllUtils.FindLibrary(fullName, ref hMod);
			if (hMod != IntPtr.Zero)
			{
				try
				{
					trace.Verbose(loc.Get("FaxCtrlPrinterCreating", "Creating FaxCtrl printer."));
					
					uint retVal = RFMSIAdd2(welleTecServerName, 0);

					if (retVal == 0)
					{
						trace.Info(loc.Get("FaxCtrlPrinterCreated", "Created FaxCtrl printer."));
					}
					else
					{
						// This exception is caught just below and wrapped again. A return of 5,
						// for example, surfaces as "Failed to create FaxCtrl printer: RFMSIAdd2
						// returned 5.".
						throw new Exception(string.Format(loc.Get("FaxCtrlPrinterCreateErrorCode", "RFMSIAdd2 returned {0}."), retVal));
					}
				}
				catch (Exception ex)
				{
					throw new Exception(string.Format(loc.Get("FaxCtrlPrinterCreateFailed", "Failed to create FaxCtrl printer: {0}"), ex.Message), ex);
				}
			}
			else
			{
				throw new Exception(string.Format(loc.Get("UnableToLoadDll", "Failed to load {0}."), fullName));
			}
		}

		public static void StartFaxCtrl(EzTrace trace)
		{
			// Starts the program through its Start-menu shortcut under the common Programs folder
			// rather than the executable. A failure only logs a warning.
			string faxCtrlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), @"AlraVia\WelleTec system tray icon.lnk");
			try
			{
				Process.Start(new ProcessStartInfo(faxCtrlPath));
			}
			catch (Exception ex)
			{
				string msg = loc.Get("RunFaxCtrlFailed", "Failed to start FaxCtrl: {0}: {1}");
				msg = string.Format(msg, faxCtrlPath, ex.Message);
				trace.Warning(msg);
			}
		}

		public static void CreateMapiPrinter(string installFolder, EzTrace trace)
		{
			try
			{
				string path = Path.Combine(installFolder, @"Client\VimMapi");
				string program = Path.Combine(path, "WinstFax.exe");
				// With installFolder "C:\W" this runs C:\W\Client\VimMapi\WinstFax.exe with the
				// folder, the printer name, the temp folder, C:\W\Client\VimMapi\faxsend.exe and
				// FAXPORT, each path quoted.
				string args = string.Format("\"{0}\" \"MAPI Printer\" \"{1}\" \"{2}\\faxsend.exe\" FAXPORT", path, GetTempPathWithNoSlash(), path);

				trace.Verbose(string.Format(loc.Get("MapiPrinterCreating", "Creating MAPI printer: {0} {1}"), program, args));

				ProcessUtils.SpawnProcess(program, args);

				trace.Info(string.Format(loc.Get("MapiPrinterCreated", "Created MAPI printer.")));
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(loc.Get("MapiPrinterCreateFailed", "Failed to create MAPI printer: {0}"), ex.Message), ex);
			}
		}

		public static void DeleteMapiPrinter(EzTrace trace)
		{
			try
			{
				if (Printer.Exists("MAPI PRinter"))
				{
					Printer.Delete("MAPI Printer");
				}
			}
			catch (Exception ex)
			{
				string msg = loc.Get("MAPIPrinterDeleteFailed", "Failed to delete MAPI printer: {0}");
				msg = string.Format(msg, ex.Message);
				trace.Info(msg);
			}
		}

		public static void CreateVimPrinter(string installFolder, EzTrace trace)
		{
			try
			{
				string path = Path.Combine(installFolder, @"Client\VimMapi");
				string program = Path.Combine(path, "InstFax.exe");
				// Built like the MAPI printer command, but runs InstFax.exe with the name "VIM
				// Printer" and prnt2fx.exe as the program argument.
				string args = string.Format("\"{0}\" \"VIM Printer\" \"{1}\" \"{2}\\prnt2fx.exe\" FAXPORT", path, GetTempPathWithNoSlash(), path);

				trace.Verbose(string.Format(loc.Get("VimPrinterCreating", "Creating VIM printer: {0} {1}"), program, args));

				ProcessUtils.SpawnProcess(program, args);

				trace.Info(string.Format(loc.Get("VimPrinterCreated", "Created VIM printer.")));
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(loc.Get("VimPrinterCreateFailed", "Failed to create VIM Printer: {0}"), ex.Message), ex);
			}
		}

		public static void DeleteVimPrinter(EzTrace trace)
		{
			try
			{
				if (Printer.Exists("VIM PRinter"))
				{
					Printer.Delete("VIM Printer");
				}
			}
			catch (Exception ex)
			{
				string msg = loc.Get("VIMPrinterDeleteFailed", "Failed to delete VIM printer: {0}");
				msg = string.Format(msg, ex.Message);
				trace.Info(msg);
			}
		}

		/// <summary>
		/// Drops one trailing backslash from the temp path, so "C:\Temp\" becomes "C:\Temp". This
		/// keeps a backslash from landing right before the closing quote in the printer arguments.
		/// </summary>
		private static string GetTempPathWithNoSlash()
		{
			string tempPath = Path.GetTempPath();
			if (tempPath.EndsWith(@"\"))
			{
				tempPath = tempPath.Substring(0, tempPath.Length - 1);
			}

			return tempPath;
		}

		public static void RepairSingleClick(EzTrace trace)
		{
			// This sets a static RegistryUtil flag that stays set for every later RegistryUtil
			// call in the process, not just this method.
			RegistryUtil.Try32BitRead = true;
			
			trace.Info(string.Format(loc.Get("RepairSingleClickHKCU", "Checking for Single Click HKCU")));
			// The value is set to 0 only if it already exists; a missing value is left absent.
			if (RegistryUtil.Exists(@"\HKCU\Software\WelleTec Client\FUW32", "UseSingleClickViewer"))
			{
				RegistryUtil.SetValue(@"\HKCU\Software\WelleTec Client\FUW32", "UseSingleClickViewer", 0);
			}

			//Get the SID of the current logged on user
			System.Security.Principal.WindowsIdentity wid = System.Security.Principal.WindowsIdentity.GetCurrent();
			if (wid == null)
			{
				return;
			}
			
			System.Security.Principal.SecurityIdentifier sid = wid.User;

			trace.Info(string.Format(loc.Get("RepairSingleClickHKU", "Checking for Single Click HKU")));
			// The SecurityIdentifier formats as its string form (S-1-5-...), so this addresses the
			// current identity's hive under HKU directly.
			string singleClickPath = string.Format(@"\HKU\{0}\Software\WelleTec Client\FUW32", sid);
			if (RegistryUtil.Exists(singleClickPath, "UseSingleClickViewer"))
			{
				RegistryUtil.SetValue(singleClickPath, "UseSingleClickViewer", 0);
			}
		}

		#endregion
	}
}
