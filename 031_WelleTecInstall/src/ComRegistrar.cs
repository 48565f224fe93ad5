/*
 * Registers and unregisters the product's COM servers. A fixed list of install-relative paths is
 * built as a collection of ComFile items. Native DLLs go through regsvr32 and .NET assemblies
 * through the framework's regasm. Each item skips files that are absent, treats any text returned
 * by the spawned process as failure, logs it and rethrows. Registration stops at the first
 * failure. Every unregister call here passes ignoreErrors as true, so one failure never stops the
 * rest.
 */
using System;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Diagnostics;
using System.IO;
using System.Collections.ObjectModel;

namespace WelleTec.Install
{
	public static class ComRegistrar
	{
		#region Static Functions

		/// <summary>
		/// Any registration failure escapes, and files later in the list stay unregistered.
		/// </summary>
		public static void RegisterAllComFiles(string installFolder, EzTrace trace)
		{
			ComFileCollection list = CreateList(installFolder);
			list.Register(trace);
		}

		public static void UnregisterAllComFiles(string installFolder, EzTrace trace)
		{
			ComFileCollection list = CreateList(installFolder);
			list.Unregister(true, trace);
		}

		/// <summary>
		/// comFile is combined with installFolder, so it must be a relative path such as @"Shared
		/// Files\RFObj.dll"; it is always treated as a native DLL.
		/// </summary>
		public static void UnregisterComFile(string comFile, string installFolder, EzTrace trace)
		{
			ComFileCollection list = new ComFileCollection();
			list.Add(new NativeComFile(Path.Combine(installFolder, comFile)));
			list.Unregister(true, trace);
		}
		

		#endregion

		#region Private Functions

		/// <summary>
		/// Registration and unregistration both follow this order. Each entry's type decides the
		/// tool used: NativeComFile uses regsvr32 and DotNetComFile uses regasm.
		/// </summary>
		private static ComFileCollection CreateList(string installFolder)
		{
			ComFileCollection list = new ComFileCollection();

			list.Add(new NativeComFile(Path.Combine(installFolder,@"Shared Files\rfcomapi.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\xmlinst.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\RFObj.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\RFaxView.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\RFaxUI.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\RFaxVwrCtrl.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"Shared Files\RFScan.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"WebApps\SecureDocs\Apps\ASPRegAccess.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"WebApps\SecureDocs\Apps\AspEmail.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"WorkSrv\wsole.dll")));
            list.Add(new NativeComFile(Path.Combine(installFolder, @"WorkSrv\wsole2.dll")));
			list.Add(new DotNetComFile(Path.Combine(installFolder, @"Worksrv\CDT\RecoStar\bin\OCEBaseClass.dll")));
			list.Add(new DotNetComFile(Path.Combine(installFolder, @"CPPG\PPGClientWrapper.dll")));
			list.Add(new DotNetComFile(Path.Combine(installFolder, @"CPPG\PPGConfig.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"CPPG\MessageMaster.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"CPPG\SMSCCSDK.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"CPPG\SMSSMPP.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"CPPG\mmicom.dll")));
			list.Add(new NativeComFile(Path.Combine(installFolder, @"RFaxGate\ExchSnap.dll")));
			list.Add(new DotNetComFile(Path.Combine(installFolder, @"Shared Files\WelleTec.DocTransport.dll")));

			return list;
		}

		#endregion
	}

	/// <summary>
	/// Wraps one file path. The public Register and Unregister do the null and existence checks, so
	/// subclasses only supply the tool call.
	/// </summary>
	public abstract class ComFile
	{
		#region Variables

		private readonly string file;

		#endregion

		#region abstract Interface

		protected abstract void OnRegister(EzTrace trace);

		protected abstract void OnUnregister(EzTrace trace);
	
		#endregion

		#region Constructor

		protected ComFile(string file)
		{
			this.file = file;
		}

		#endregion

		#region Properties

		public string File
		{
			get { return file; }
		}

		#endregion

		#region Functions

		public void Register(EzTrace trace)
		{
			// A null path or a file not on disk is skipped silently, with no log entry, so an
			// optional component that was not installed causes no error.
			if (File != null)
			{
				if (System.IO.File.Exists(File))
				{
					OnRegister(trace);
				}
			}
		}

		public void Unregister(EzTrace trace)
		{
			if (File != null)
			{
				if (System.IO.File.Exists(File))
				{
					OnUnregister(trace);
				}
			}
		}

		#endregion
	}

	public class NativeComFile : ComFile
	{
		#region Variables

		private static readonly Localizer loc = new Localizer();

		#endregion

		#region Constructor

		public NativeComFile(string file)
			: base(file)
		{
		}

		#endregion

		#region Override

		protected override void OnRegister(EzTrace trace)
		{
			try
			{
				// SpawnProcess returns a string; in silent mode an empty result is taken as
				// success, and any text becomes the exception message below.
				string retVal = ProcessUtils.SpawnProcess("regsvr32.exe", string.Format("/s \"{0}\"", File));

				//Status quo.  No return means success.
				if (String.IsNullOrEmpty(retVal))
				{
					trace.Verbose(string.Format(loc.Get("RegisterSuccess", "COM Registration: Registered '{0}'."), File));
				}
				else
				{
					throw new Exception(retVal);
				}
			}
			catch (Exception ex)
			{
				trace.Error(string.Format(loc.Get("RegisterFailure", "COM Registration: Failed to register '{0}'"), File), ex);
				// The failure is logged with the file name, then rethrown so the collection can
				// decide whether to stop.
				throw;
			}
		}

		protected override void OnUnregister(EzTrace trace)
		{
			try
			{
				string retVal = ProcessUtils.SpawnProcess("regsvr32.exe", string.Format("/u /s \"{0}\"", File));

				//Status quo.  No return means success.
				if (String.IsNullOrEmpty(retVal))
				{
					trace.Verbose(string.Format(loc.Get("UnregisterSuccess", "COM Registration: Unregistered '{0}'."), File));
				}
				else
				{
					throw new Exception(retVal);
				}
			}
			catch (Exception ex)
			{
				trace.Error(string.Format(loc.Get("UnregisterFailure", "COM Registration: Failed to unregister '{0}'"), File), ex);
				throw;
			}
		}

		#endregion
	}

	public class DotNetComFile : ComFile
	{
		#region Variables

		private static readonly Localizer loc = new Localizer();
		private static readonly string RegasmFullPath;

		static DotNetComFile()
		{
			// typeof(object).Assembly.Location is the core library of the running framework, so
			// regasm is taken from that framework's folder and matches the process's runtime and
			// bitness.
			RegasmFullPath = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "regasm.exe");
		}

		#endregion

		#region Constructor

		public DotNetComFile(string file)
			: base(file)
		{
		}

		#endregion

		#region Override

		protected override void OnRegister(EzTrace trace)
		{
			try
			{
				trace.Verbose(string.Format(loc.Get("OnRegister", "RegasmFullPath: '{0}'"), RegasmFullPath));

				// /codebase writes the assembly's file path into the registration, so the file
				// must stay where it is after registering.
				string retVal = ProcessUtils.SpawnProcess(RegasmFullPath, string.Format("/silent /codebase \"{0}\"", File));

				if (string.IsNullOrEmpty(retVal))
				{
					trace.Verbose(string.Format(loc.Get("RegisterSuccess", "Regasm Registration: Registered '{0}'."), File));
				}
				else
				{
					throw new Exception(retVal);
				}
			}
			catch (Exception ex)
			{
				trace.Error(string.Format(loc.Get("RegisterFailure", "Regasm Registration: Failed to register '{0}'"), File), ex);
				throw;
			}
		}

		protected override void OnUnregister(EzTrace trace)
		{
			try
			{
				string retVal = ProcessUtils.SpawnProcess(RegasmFullPath, string.Format("/unregister /silent \"{0}\"", File));

				if (string.IsNullOrEmpty(retVal))
				{
					trace.Verbose(string.Format(loc.Get("UnregsterSuccess", "Regasm Registration: Unregistered '{0}'."), File));
				}
				else
				{
					throw new Exception(retVal);
				}
			}
			catch (Exception ex)
			{
				trace.Error(string.Format(loc.Get("UnregisterFailure", "Regasm Registration: Failed to unregister '{0}'"), File), ex);
				throw;
			}
		}

		#endregion
	}

	public class ComFileCollection : Collection<ComFile>
	{
		#region Functions

		/// <summary>
		/// Has no catch, so the first item that throws ends the loop.
		/// </summary>
		public void Register(EzTrace trace)
		{
			foreach (ComFile item in this)
			{
				item.Register(trace);
			}
		}

		/// <summary>
		/// With ignoreErrors true, each failure is already logged by the item and the loop moves
		/// on; with false, the first failure is rethrown.
		/// </summary>
		public void Unregister(bool ignoreErrors, EzTrace trace)
		{
			foreach (ComFile item in this)
			{
				try
				{
					item.Unregister(trace);
				}
				catch
				{
					if (!ignoreErrors)
					{
						throw;
					}
				}
			}
		}

		#endregion
	}
}
