/*
 * Removes an installation's leftovers from the machine. Cleanup always clears two shortcut
 * folders. When reallyClean is set it also removes a license file, registry keys, printers, a
 * printer port value and the install folder. Most failures are logged or added to
 * nonCriticalErrors instead of being thrown. Items that cannot be deleted are scheduled for
 * deletion after reboot, and ContextInfo carries the log and a rebootRequired flag back to
 * Cleanup. The static bDeleteAfterReboot flag links DeleteErrorHandler to DeleteFolder's catch
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.IO;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Printer;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;

namespace WelleTec.Install
{
	[ComVisible(false)]
	public class Uninstall
	{
		/// <summary>
		/// Set by DeleteErrorHandler once it has scheduled an item for reboot deletion.
		/// DeleteFolder's catch then skips scheduling the whole folder. Being static, the flag is
		/// shared by every caller.
		/// </summary>
		private static bool bDeleteAfterReboot;
		static readonly Localizer loc = new Localizer();

 		/// <summary>
 		/// Passed as a plain object through Directory.Delete to DeleteErrorHandler, which casts it
 		/// back to record the reboot need and to log.
 		/// </summary>
 		[ComVisible(false)]
		public class ContextInfo
		{
			[ComVisible(false)]
			public readonly EzTrace log;
			[ComVisible(false)]
			public bool rebootRequired;

			public ContextInfo(EzTrace log, bool rebootRequired)
			{
				this.log = log;
				this.rebootRequired = rebootRequired;
			}
		}

		[ComVisible(false)]
		public static bool Cleanup(
			bool reallyClean,
			string installFolder,
			List<Exception> nonCriticalErrors,
			EzTrace log)
		{
			var context = new ContextInfo(log, false);
			// The reset keeps a flag left over from an earlier call from stopping folder
			// scheduling in this run.
			bDeleteAfterReboot = false;

			// First delete WelleTec shortcuts if they exist.
			string welleTecUserShortcutFolder = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.Programs),
				"AlraVia");
			// Clears the per-user Start menu folder first, then the all-users one at the next
			// step.
			DeleteWelleTecFile(welleTecUserShortcutFolder, context, nonCriticalErrors, log);

			string welleTecShortcutFolder = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),
				"AlraVia");
			DeleteWelleTecFile(welleTecShortcutFolder, context, nonCriticalErrors, log);

			// Now delete everything in the installation folder including the folder.
			if (reallyClean)
			{
				// First delete the license
				string licenseFile =
					 Path.Combine(
					 Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Lorvidex\Licenses\WelleTec.xml");
				if (System.IO.File.Exists(licenseFile))
				{
					// This delete is not inside a try, so an exception here leaves Cleanup.
					WelleTec.Tools.IO.File.Delete(licenseFile, true);
				}

				// Each key is handled on its own, so one failed delete is recorded and the others
				// still run.
				DeleteRegistryKey(@"\HKLM\Software\WelleTec", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKLM\Software\Classes\WelleTec", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKLM\Software\WelleTec Client", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKCU\Software\WelleTec Client", nonCriticalErrors, log);

				DeletePrinter("HPFAX", nonCriticalErrors, log);
				DeletePrinter("HOSTFAX", nonCriticalErrors, log);
				DeletePrinter("WelleTec Fax Printer", nonCriticalErrors, log);

				// D2 pads to two digits, so i = 7 gives "RFWORK07" and the loop covers RFWORK00
				// through RFWORK15.
				for (int i = 0; i < 16; i++)
				{
					DeletePrinter(string.Format("RFWORK{0:D2}", i), nonCriticalErrors, log);
				}

				//Also remove the Port
				try
				{
					// A failure here only produces a warning and is not added to
					// nonCriticalErrors.
					if (WelleTec.Tools.Registry.RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec"))
					{
						log.Info(string.Format("Deleting registry key '{0}' '{1}'", @"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec"));
						WelleTec.Tools.Registry.RegistryUtil.Delete(@"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec");
					}
				}
				catch (Exception e)
				{
					log.Warning(string.Format("Could not remove printer port '{0}'", e.Message));
				}
				// On failure the setup subfolder is tried and then the install folder once more.
				// The flag is cleared before each attempt so DeleteFolder's catch may schedule
				// that folder itself. The Format call has no arguments, so "X" becomes "X\setup".
				if (!DeleteFolder(installFolder,
								 context, nonCriticalErrors, log))
				{
					bDeleteAfterReboot = false;
					// try to delete setup program folder and then try to delete installFolder again after checking very last time.
					DeleteFolder(installFolder + string.Format(@"\setup", new object[0]),
							  context, nonCriticalErrors, log);
					bDeleteAfterReboot = false;
					DeleteFolder(installFolder,
								 context, nonCriticalErrors, log);
					bDeleteAfterReboot = false;
				}   
			}

			// True when any step scheduled an item for deletion after reboot through the shared
			// context.
			return context.rebootRequired;

		}

		/// <summary>
		/// Deletes only files directly in the folder whose names contain "welletec" in any case,
		/// then the folder once it holds no files; subfolders do not count. Returns true if a file
		/// was deleted, but the folder deletion result replaces that when it runs. Any exception
		/// gives false and is only logged.
		/// </summary>
		[ComVisible(false)]
		public static bool DeleteWelleTecFile(
			string folder,
			ContextInfo context,
			ICollection<Exception> nonCriticalErrors,
			EzTrace log)
		{
			bool success = false;
			try
			{
				if (System.IO.Directory.Exists(folder))
				{
					log.Info(string.Format("Checking folder '{0}'", folder));
					string[] files = System.IO.Directory.GetFiles(folder);
					foreach (string file in files)
					{
						string fileName = Path.GetFileName(file);
						if (null != fileName && fileName.ToLowerInvariant().Contains("welletec"))
						{
							System.IO.File.Delete(file);
							success = true;
						}
					}
				}
				if (System.IO.Directory.Exists(folder) && System.IO.Directory.GetFiles(folder).Length == 0)
				{
					success = DeleteFolder(folder, context, nonCriticalErrors, log);
				}
			}
			catch (Exception e)
			{
				success = false;

				// The exception message fills {0}. Unlike in DeleteFolder, nothing is added to
				// nonCriticalErrors here.
				string localizedErrorDetails = loc.Get("CantDeleteFileErrorDetails", "{0}.");
				localizedErrorDetails = string.Format(localizedErrorDetails, e.Message);
				log.Warning(localizedErrorDetails);
			}

			return success;
		}

		/// <summary>
		/// Returns true only when the folder existed and the recursive delete reported success, so
		/// a missing folder gives false without any error. A false result is recorded in
		/// nonCriticalErrors as a nested exception. An exception instead leads to reboot
		/// scheduling.
		/// </summary>
		[ComVisible(false)]
		public static bool DeleteFolder(
			string folder,
			ContextInfo context,
			ICollection<Exception> nonCriticalErrors,
			EzTrace log)
		{
			bool success = false;
			try
			{
				if (System.IO.Directory.Exists(folder))
				{
					log.Info(string.Format("Deleting folder '{0}'", folder));
					// DeleteErrorHandler is called with context for each item that fails to
					// delete.
					if (!WelleTec.Tools.IO.Directory.Delete(folder, true,
							   DeleteErrorHandler, context))
					{
						string summary = loc.Get("CantDeleteFolderSummary", "Unable to remove folder");
						string details = loc.Get("CantDeleteFolderDetails",
						   "'{0}' could not be deleted because it contains one or more items that could not be deleted.");
						details = string.Format(details, folder);
						nonCriticalErrors.Add(new Exception(summary, new Exception(details)));
					}
					else
					{
						success = true;
					}
				}
			}
			catch (Exception)
			{
				// When the handler has already scheduled single items, the folder itself is not
				// scheduled and rebootRequired is left as it is. The warning is logged either way.
				if (!bDeleteAfterReboot)
				{
					WelleTec.Tools.IO.File.DeleteAfterReboot(folder);
					context.rebootRequired = true;
				}
				string localizedErrorDetails = loc.Get("CantDeleteFolderErrorDetails",
						  "'{0}' is scheduled for deletion after the next reboot.");
				localizedErrorDetails = string.Format(localizedErrorDetails, folder);
				log.Warning(localizedErrorDetails);
			}

			return success;
		}

		/// <summary>
		/// Both branches schedule the path for deletion after reboot and set the shared flag. Only
		/// the in-use branch sets rebootRequired. Both use the "UnableToDeleteFile" key, each with
		/// its own default text.
		/// </summary>
		private static void DeleteErrorHandler(string path, bool isDirectory, Exception error, object context)
		{
			if (WelleTec.Tools.IO.File.IsInUse(path))
			{
				bDeleteAfterReboot = true;
				WelleTec.Tools.IO.File.DeleteAfterReboot(path);
				((ContextInfo)context).rebootRequired = true;
				string filesInUseNotification = string.Format(
						  loc.Get("UnableToDeleteFile",
						  "Files in use '{0}': Scheduled to delete after the next reboot."
						  ),
						  path);
				((ContextInfo)context).log.Info(filesInUseNotification);
			}
			else
			{
				bDeleteAfterReboot = true;
				WelleTec.Tools.IO.File.DeleteAfterReboot(path);

				string msg = loc.Get("UnableToDeleteFile", "Unable to delete '{0}'");
				msg = string.Format(msg, path);
				((ContextInfo)context).log.Info(msg);
				//// Ignore other errors
			}
		}

		/// <summary>
		/// A missing key is a no-op. A failure becomes a nested exception in nonCriticalErrors and
		/// is also logged as a warning.
		/// </summary>
		[ComVisible(false)]
		public static void DeleteRegistryKey(string key, ICollection<Exception> nonCriticalErrors, EzTrace log)
		{
			try
			{
				if (RegistryUtil.Exists(key))
				{
					log.Info(string.Format("Deleting registry key '{0}'", key));
					RegistryUtil.Delete(key);
				}
			}
			catch (Exception ex)
			{
				string summary = loc.Get("CantDeleteBaseRegKeyErrorSummary", "Unable to remove registry key");
				string details = loc.Get("CantDeleteBaseRegKeyErrorDetails", "'{0}' could not be deleted: {1}");
				details = string.Format(details, key, ex.Message);
				nonCriticalErrors.Add(new Exception(summary, new Exception(details)));
				log.Warning(details);
			}
		}

		/// <summary>
		/// Printer.Exists is outside the try, so only failures from Delete are recorded, with the
		/// original exception as the inner one.
		/// </summary>
		static void DeletePrinter(string name, ICollection<Exception> nonCriticalErrors, EzTrace log)
		{
			if (Printer.Exists(name))
			{
				try
				{
					log.Info(string.Format("Deleting printer '{0}'", name));
					Printer.Delete(name);
				}
				catch (Exception ex)
				{
					string summary = loc.Get("CantDeletePrinterSummary", "Unable to remove printer");
					nonCriticalErrors.Add(new Exception(summary, ex));
					log.Warning(ex.Message);
				}
			}
		}

		/// <summary>
		/// Runs the manager with -Remove if it is present, then deletes the EDC folder and its
		/// registry key. A failure while spawning is logged and rethrown wrapped, which skips the
		/// folder and key cleanup.
		/// </summary>
		[ComVisible(false)]
		public static void DeleteEdc(string installFolder, ICollection<Exception> nonCriticalErrors, EzTrace log)
		{
			var context = new ContextInfo(log, false);
			try
			{
				// The nested Combine gives installFolder\EDC\Bin\EDCMgr.exe.
				string mgr = Path.Combine(Path.Combine(installFolder, @"EDC\Bin"), "EDCMgr.exe");
				string edcArgs = string.Format("-Remove");
				log.Verbose(string.Format(loc.Get("EDCRemoveManager", "Removing all EDC Manager.")));
				if (System.IO.File.Exists(mgr))
				{
					ProcessUtils.SpawnProcess(mgr, edcArgs);
				}

				// This is logged even when the executable was absent and nothing ran.
				log.Info(string.Format(loc.Get("EDCRemovedManager", "Removed all EDC Manager.")));
			}
			catch (Exception ex)
			{
				string errorArgs = loc.Get("EDCRemoveManagerFailed", "Failed to Remove EDC Manager.");
				errorArgs = string.Format(errorArgs, ex.Message);
				log.Error(errorArgs);
				throw new Exception(errorArgs, ex);
			}

			DeleteFolder(Path.Combine(installFolder, "EDC"),
					  context, nonCriticalErrors, log);
			DeleteRegistryKey(@"\HKLM\Software\WelleTec\EDC", nonCriticalErrors, log);
		}

	}
}
