/*
 * Removes what an install leaves behind: program-menu files, a cached license, registry keys,
 * printers, a printer port value and the install folder. It also removes the EDC component and
 * WelleTec's TCP port reservations. Cleanup always clears WelleTec files from the per-user and
 * all-users Programs folders, and does the rest only when reallyClean is set. Folder deletes share
 * a ContextInfo whose rebootRequired flag records reboot-time deletes, and Cleanup returns that
 * flag. ReservedPorts reads the Tcpip ReservedPorts value into a PortRangeCollection, edits it and
 * writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using WelleTec.Tools;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Printer;
using WelleTec.Tools.Registry;

namespace WelleTec.Install {
	/// <summary>
	/// Removes what a WelleTec install leaves behind. Every step reports failure through
	/// nonCriticalErrors or the log and keeps going, so one stuck item does not stop the rest.
	/// </summary>
	public class Uninstall {
		/// <summary>
		/// Message texts are looked up by key. The second argument carries English text with the
		/// same format placeholders the caller fills in.
		/// </summary>
		static readonly Localizer loc = new Localizer();
		/// <summary>
		/// DeleteErrorHandler sets this flag once it schedules an item for deletion at reboot.
		/// While it is true, DeleteFolder's exception path does not schedule the folder itself.
		/// Because it is static, its value carries between calls and between Cleanup and DeleteEdc.
		/// </summary>
		private static bool bDeleteAfterReboot;

		public static bool Cleanup(bool reallyClean, string installFolder, List<Exception> nonCriticalErrors, EzTrace log) {
			ContextInfo context = new ContextInfo(log, false);
			// This is cleared at the start so a value left by an earlier call cannot stop
			// DeleteFolder from scheduling a folder that threw.
			bDeleteAfterReboot = false;
			DeleteWelleTecFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "AlraVia"), context, nonCriticalErrors, log);
			DeleteWelleTecFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "AlraVia"), context, nonCriticalErrors, log);
			if (reallyClean) {

				//Delete the cached License File as admin
				string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvidex\\Licenses\\WelleTec.xml");
				if (File.Exists(fileName)) WelleTec.Tools.IO.File.Delete(fileName, true);

				DeleteRegistryKey(@"\HKLM\Software\WelleTec", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKLM\Software\Classes\WelleTec", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKLM\Software\WelleTec Client", nonCriticalErrors, log);
				DeleteRegistryKey(@"\HKCU\Software\WelleTec Client", nonCriticalErrors, log);
				DeletePrinter("HPFAX", nonCriticalErrors, log);
				DeletePrinter("HOSTFAX", nonCriticalErrors, log);
				DeletePrinter("WelleTec Fax Printer", nonCriticalErrors, log);
				// Ids 0 to 15 formatted with D2 give RFWORK00 through RFWORK15. DeletePrinter's
				// Exists check skips names that have no printer.
				for (int id = 0; id < 16; id++) {
					DeletePrinter(string.Format("RFWORK{0:D2}", id), nonCriticalErrors, log);
				}
				try {
					// The port is a value named by the pipe path under the Ports key, so the
					// two-argument Exists and Delete work on that value rather than on a key. A
					// failure here is only logged and is not added to nonCriticalErrors.
					if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec")) {
						log.Info(string.Format("Deleting registry key '{0}' '{1}'", @"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec"));
						RegistryUtil.Delete(@"\HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", @"\\.\pipe\welletec");
					}
				} catch (Exception e) {
					log.Warning(string.Format("Could not remove printer port '{0}'", e.Message));
				}

				// If the whole folder could not be deleted, the setup subfolder is tried on its
				// own and then the whole folder again. The flag is cleared before each attempt so
				// that each DeleteFolder call that throws can schedule its own folder for deletion
				// at reboot.
				if (!DeleteFolder(installFolder, context, nonCriticalErrors, log)) {
					bDeleteAfterReboot = false;
					DeleteFolder(installFolder + string.Format(@"\setup"), context, nonCriticalErrors, log);
					bDeleteAfterReboot = false;
					DeleteFolder(installFolder, context, nonCriticalErrors, log);
					bDeleteAfterReboot = false;
				}
			}

			// This is true when DeleteErrorHandler found an item in use, or when DeleteFolder
			// scheduled a folder after an exception.
			return context.rebootRequired;
		}

		/// <summary>
		/// A ContextInfo is passed as the untyped context through the directory-delete callback, so
		/// DeleteErrorHandler can reach the log and set rebootRequired. Each Cleanup or DeleteEdc
		/// call creates its own instance.
		/// </summary>
		public class ContextInfo {
			public readonly EzTrace log;
			public bool rebootRequired;

			public ContextInfo(EzTrace log, bool rebootRequired) {
				this.log = log;
				this.rebootRequired = rebootRequired;
			}
		}

		/// <summary>
		/// Deletes only files whose names contain "welletec" in any case, so other shortcuts in a
		/// shared Programs folder stay. The folder itself is removed only when no files remain in
		/// it.
		/// </summary>
		public static bool DeleteWelleTecFile(string folder, ContextInfo context, ICollection<Exception> nonCriticalErrors, EzTrace log) {
			bool success = false;
			try {
				if (Directory.Exists(folder)) {
					log.Info(string.Format("Checking folder '{0}'", folder));
					string[] files = Directory.GetFiles(folder);
					foreach (string file in files) {
						string filename = Path.GetFileName(file);
						if (filename != null && filename.ToLowerInvariant().Contains("welletec")) {
							File.Delete(file);
							success = true;
						}
					}
				}
				// Checked again after the loop because the folder may have held only WelleTec
				// files. Subfolders are not counted, so a folder holding only subfolders is
				// deleted too.
				if (Directory.Exists(folder) && Directory.GetFiles(folder).Length == 0) {
					// The result from the folder delete replaces any earlier true, so the method
					// reports false if the emptied folder could not be removed.
					success = DeleteFolder(folder, context, nonCriticalErrors, log);
				}
			} catch (Exception e) {
				// Errors here go only to the log and are never added to nonCriticalErrors.
				success = false;
				string EscapedString = loc.Get("CantDeleteFileErrorDetails", "{0}.");
				EscapedString = string.Format(EscapedString, e.Message);
				log.Warning(EscapedString);
			}
			return success;
		}

		/// <summary>
		/// Returns true only when the folder existed and the recursive delete reported success. A
		/// missing folder returns false, which in Cleanup triggers the setup-subfolder retry. Items
		/// the delete cannot remove are passed one by one to DeleteErrorHandler. A false result
		/// from the delete adds a summary exception wrapping a details exception to
		/// nonCriticalErrors. An exception instead schedules the whole folder for deletion at
		/// reboot, unless the handler has already scheduled an item since the flag was last
		/// cleared.
		/// </summary>
		public static bool DeleteFolder(string folder, ContextInfo context, ICollection<Exception> nonCriticalErrors, EzTrace log) {
			bool success = false;

			try {
				if (Directory.Exists(folder)) {
					log.Info(string.Format("Deleting folder '{0}'", folder));
					if (!WelleTec.Tools.IO.Directory.Delete(folder, true, new WelleTec.Tools.IO.DirectoryErrorHandler(DeleteErrorHandler), context)) {
						string nonCriticalSummary = loc.Get("CantDeleteFolderSummary", "Unable to remove folder");
						string nonCriticalDetails = loc.Get("CantDeleteFolderDetails", "'{0}' could not be deleted because it contains one or more items that could not be deleted.");
						nonCriticalDetails = string.Format(nonCriticalDetails, folder);
						nonCriticalErrors.Add(new Exception(nonCriticalSummary, new Exception(nonCriticalDetails)));
					} else {
						success = true;
					}
				}
			} catch (Exception) {
				if (!bDeleteAfterReboot) {
					WelleTec.Tools.IO.File.DeleteAfterReboot(folder);
					context.rebootRequired = true;
				}
				string EscapedString = loc.Get("CantDeleteFolderErrorDetails", "'{0}' is scheduled for deletion after the next reboot.");
				EscapedString = string.Format(EscapedString, folder);
				log.Warning(EscapedString);
			}
			return success;
		}

		/// <summary>
		/// Both branches schedule the item for deletion at reboot and set bDeleteAfterReboot. Only
		/// an item that is in use sets rebootRequired, and only the other branch writes to the log.
		/// </summary>
		private static void DeleteErrorHandler(string path, bool isDirectory, Exception error, object context) {
			if (WelleTec.Tools.IO.File.IsInUse(path)) {
				bDeleteAfterReboot = true;
				WelleTec.Tools.IO.File.DeleteAfterReboot(path);
				((ContextInfo) context).rebootRequired = true;

				string nonCriticalSummary = string.Format(loc.Get("UnableToDeleteFile", "Files in use '{0}': Scheduled to delete after the next reboot."), path);
				
				return;
			} else {
				bDeleteAfterReboot = true;
				WelleTec.Tools.IO.File.DeleteAfterReboot(path);

				string nonCriticalSummary = loc.Get("UnableToDeleteFile", "Unable to delete '{0}'");
				nonCriticalSummary = string.Format(nonCriticalSummary, path);
				((ContextInfo) context).log.Info(nonCriticalSummary);
			}
		}

		/// <summary>
		/// Keys are given as paths that start with the hive, such as \HKLM\..., in the form
		/// RegistryUtil takes. A key that does not exist is skipped silently. A failure adds a
		/// summary exception with a details inner exception and is also logged as a warning.
		/// </summary>
		public static void DeleteRegistryKey(string key, ICollection<Exception> nonCriticalErrors, EzTrace log) {
			try {
				if (RegistryUtil.Exists(key)) {
					log.Info(string.Format("Deleting registry key '{0}'", key));
					RegistryUtil.Delete(key);
				}
			} catch (Exception e) {
				string nonCriticalSummary = loc.Get("CantDeleteBaseRegKeyErrorSummary", "Unable to remove registry key");
				string nonCriticalDetails = loc.Get("CantDeleteBaseRegKeyErrorDetails", "'{0}' could not be deleted: {1}");
				nonCriticalDetails = string.Format(nonCriticalDetails, key, e.Message);
				nonCriticalErrors.Add(new Exception(nonCriticalSummary, new Exception(nonCriticalDetails)));
				log.Warning(nonCriticalDetails);
			}
		}

		private static void DeletePrinter(string name, ICollection<Exception> nonCriticalErrors, EzTrace log) {
			if (Printer.Exists(name)) {
				try {
					log.Info(string.Format("Deleting printer '{0}'", name));
					Printer.Delete(name);
				} catch (Exception e) {
					string nonCriticalSummary = loc.Get("CantDeletePrinterSummary", "Unable to remove printer");
					// The caught exception becomes the inner exception, so its own message
					// supplies the details.
					nonCriticalErrors.Add(new Exception(nonCriticalSummary, e));
					log.Warning(e.Message);
				}
			}
		}
		
		/// <summary>
		/// Runs EDCMgr.exe with -Remove when it exists, then deletes the EDC folder and the EDC
		/// registry key. Unlike the folder and key steps, a failure in the manager step is logged
		/// and rethrown, which leaves the folder and key in place.
		/// </summary>
		public static void DeleteEdc(string installFolder, ICollection<Exception> nonCriticalErrors, EzTrace log) {
			ContextInfo context = new ContextInfo(log, false);

			//
			// Remove Manager...
			//
			try {
				//
				// Check for EDCMgr.exe
				//
				string path = Path.Combine(Path.Combine(installFolder, "EDC\\Bin"), "EDCMgr.exe");

				//
				// Build command line...
				//
				string arguments = string.Format("-Remove");

				log.Verbose(string.Format(loc.Get("EDCRemoveManager", "Removing all EDC Manager.")));

				if (File.Exists(path)) {
					WelleTec.Tools.Processes.ProcessUtils.SpawnProcess(path, arguments);
				}

				log.Info(string.Format(loc.Get("EDCRemovedManager", "Removed all EDC Manager.")));
			} catch (Exception e) {
				string errMsg = loc.Get("EDCRemoveManagerFailed", "Failed to Remove EDC Manager.");
				errMsg = string.Format(errMsg, e.Message);
				log.Error(errMsg);
				throw new Exception(errMsg, e);
			}
			
			//
			// Remove EDC folder...
			//
			DeleteFolder(Path.Combine(installFolder, "EDC"), context, nonCriticalErrors, log);

			//
			// Remove EDC registry key...
			//
			DeleteRegistryKey(@"\HKLM\Software\WelleTec\EDC", nonCriticalErrors, log);
		}
	}

	/// <summary>
	/// Edits the Tcpip ReservedPorts registry value, a list of "low-high" strings, to reserve or
	/// release WelleTec's TCP ports.
	/// </summary>
	public static class ReservedPorts {

		/// <summary>
		/// These ranges are built once in the static constructor and never change afterwards.
		/// </summary>
		public static IEnumerable<PortRange> WelleTecRanges { get { return welletecRanges; } }
		static readonly PortRangeCollection welletecRanges;

		const string ReservedKey = @"\HKLM\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
		const string ReservedValue = "ReservedPorts";

		static ReservedPorts() {
			welletecRanges = new PortRangeCollection();
			// Each range is given as low and high bounds. A single port is a range whose two
			// bounds are equal.
			welletecRanges.Add(new PortRange(10520, 10522));
			welletecRanges.Add(new PortRange(10062, 10062));
			welletecRanges.Add(new PortRange(34987, 34988));
			welletecRanges.Add(new PortRange(36363, 36363));
		}


		/// <summary>
		/// Returns Reserved only when every WelleTec range has a Windows entry that
		/// PortRange.Compare reports as Exact or FullyContained. Overlap alone does not count. With
		/// four ranges, finding three gives 3 != 4, so the result is NotReserved. Any exception
		/// while reading or parsing yields Error instead of being thrown.
		/// </summary>
		public static ReservedPortsStatus GetStatus() {
			ReservedPortsStatus status;
			try {
				PortRangeCollection windowsReservedPorts = GetWindowsReservedPorts();
				int matchingRanges = 0;
				foreach(PortRange welletec in welletecRanges) {
					foreach(PortRange windows in windowsReservedPorts) {
						PortRangeComparison comparison = windows.Compare(welletec);
						// Counts each WelleTec range once, however many Windows entries cover it.
						if(comparison == PortRangeComparison.Exact || comparison == PortRangeComparison.FullyContained) {
							++matchingRanges;
							break;
						}
					}
				}
				if(matchingRanges == welletecRanges.Count) {
					status = ReservedPortsStatus.Reserved;
				} else {
					status = ReservedPortsStatus.NotReserved;
				}
			} catch {
				status = ReservedPortsStatus.Error;
			}
			return status;
		}

		public static void Reserve(EzTrace ezTrace) {
			PortRangeCollection windowsReservedPorts = GetWindowsReservedPorts();
			// Matching entries are removed before the WelleTec ranges are appended, so running
			// Reserve again does not add duplicate entries.
			windowsReservedPorts.RemoveMatching(welletecRanges);
			windowsReservedPorts.AddRange(welletecRanges);
			SetWindowsReservedPorts(windowsReservedPorts);
		}

		public static void Unreserve(EzTrace ezTrace) {
			PortRangeCollection windowsReservedPorts = GetWindowsReservedPorts();
			// Only entries that match WelleTec ranges are dropped. Every other Windows entry is
			// written back.
			windowsReservedPorts.RemoveMatching(welletecRanges);
			SetWindowsReservedPorts(windowsReservedPorts);
		}

		/// <summary>
		/// Writes one string per range, from ToString, in collection order. This replaces the whole
		/// registry value, and an empty collection writes an empty array.
		/// </summary>
		public static void SetWindowsReservedPorts(PortRangeCollection ranges) {
			string[] value = new string[ranges.Count];
			int i = 0;
			foreach(PortRange range in ranges) {
				value[i++] = range.ToString();
			}
			RegistryUtil.SetValue(ReservedKey, ReservedValue, value);
		}

		/// <summary>
		/// A missing value gives an empty collection. Each string is parsed by PortRange's string
		/// constructor, and a malformed entry throws out of this method. GetStatus turns that
		/// exception into Error, while Reserve and Unreserve let it propagate.
		/// </summary>
		public static PortRangeCollection GetWindowsReservedPorts() {
			PortRangeCollection reservedPorts = new PortRangeCollection();
			if(RegistryUtil.Exists(ReservedKey, ReservedValue)) {
				string[] value = RegistryUtil.GetValue(ReservedKey, ReservedValue, new string[0]);
				foreach(string element in value) {
					PortRange range = new PortRange(element);
					reservedPorts.Add(range);
				}
			}
			return reservedPorts;
		}
	}
}
