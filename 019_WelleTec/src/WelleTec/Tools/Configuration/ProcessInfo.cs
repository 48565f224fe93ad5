namespace WelleTec.Tools.Configuration;
public abstract class ProcesssInfoCollectionOperationArgs
{
	public int Iteration;
	public int Count;
	public int Percent;
	public ProcessInfo Info;
	public string Message;
	public int NumRunning;
	public int NumStopped;
	/// <summary>
	/// True for the last item of the collection being processed.
	/// </summary>
	public bool Ending;	// last item in collection
}

public class ProcessInfoCollectionOperationErrorArgs : ProcesssInfoCollectionOperationArgs
{
	public System.Exception Error;
	public ProcessInfoCollectionOperationErrorAction Action;

	/// <summary>
	/// Copies every progress field from the base arguments and starts Action at the supplied
	/// default, which the error handler may change.
	/// </summary>
	public ProcessInfoCollectionOperationErrorArgs(ProcesssInfoCollectionOperationArgs baseArgs, System.Exception error, ProcessInfoCollectionOperationErrorAction defaultAction)
	{
		this.Iteration = baseArgs.Iteration;
		this.Count = baseArgs.Count;
		this.Percent = baseArgs.Percent;
		this.Info = baseArgs.Info;
		this.Message = baseArgs.Message;
		this.NumRunning = baseArgs.NumRunning;
		this.NumStopped = baseArgs.NumStopped;
		this.Ending = baseArgs.Ending;
		this.Error = error;
		this.Action = defaultAction;
	}
}

public class ProcessInfoCollectionOperationProgressArgs : ProcesssInfoCollectionOperationArgs
{
	public ProcessInfoCollectionOperationProgressArgs()
	{
	}
}

public class ProcessDescriptor
{
	internal string ServiceAccountPrefix = string.Empty;
	internal string RegKey = string.Empty;
	internal System.ServiceProcess.ServiceStartMode StartMode = System.ServiceProcess.ServiceStartMode.Manual;

	internal string Exe;
	internal string Display;
	internal string Publisher;

	internal int StartOrder;
	internal int StopOrder;

	internal ProcessInfoType Type;

	// Services:
	internal string Name;
	internal Configuration.ProductInfo.Service service;
	public Configuration.ProductInfo.Service Service { get { return this.service; } }
	internal int maxInstances;
	public int MaxInstances { get { return this.maxInstances; } }

	// Host architectures:
	internal string Description = "";
	internal string RemoteRegValueName; // Name of the registry value that identifies which remote host a component is installed on.

	internal ProcessDescriptor()
	{
	}

	public ProcessDescriptor (string exe, string display, string publisher, string name, int startOrder, int stopOrder, Configuration.ProductInfo.Service service, ProcessInfoType type, int maxInstances, System.ServiceProcess.ServiceStartMode startMode,string description, string hostRegValueName)
	{
		// Exe may be null; Display and Publisher must not be, since they are trimmed
		// unconditionally.
		this.Exe			= exe != null ? exe.Trim() : null;
		this.Display		= display.Trim();
		this.Publisher		= publisher.Trim();
		this.StartOrder		= startOrder;
		this.StopOrder		= stopOrder;
		this.Name			= name;
		this.service		= service;
		this.Type			= type;
		this.maxInstances	= maxInstances;
		this.StartMode		= startMode;
		this.Description	= description;
		this.RemoteRegValueName = hostRegValueName;
	}

	/// <summary>
	/// Makes a copy through the public constructor, which re-trims Exe, Display and Publisher;
	/// ServiceAccountPrefix and RegKey are copied too.
	/// </summary>
	internal static ProcessDescriptor Clone (ProcessDescriptor desc)
	{
		return new ProcessDescriptor (desc.Exe, desc.Display, desc.Publisher, desc.Name, desc.StartOrder, desc.StopOrder, desc.service, desc.Type, desc.maxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName)
			{ RegKey = desc.RegKey, ServiceAccountPrefix = desc.ServiceAccountPrefix };
	}

	internal static ProcessDescriptor CreateApplication (string exe, string display, string publisher, int startOrder, int stopOrder)
	{
		// Applications get no service, no instance limit and a Disabled start mode; only the
		// executable, names and ordering matter for them.
		return new ProcessDescriptor (exe, display, publisher, string.Empty, startOrder, stopOrder, Configuration.ProductInfo.Service.None, ProcessInfoType.Application, int.MaxValue, System.ServiceProcess.ServiceStartMode.Disabled, "", null); //not importent for applications
	}

	public static ProcessDescriptor CreateService (string exe, string display, string publisher, string name, int startOrder, int stopOrder, Configuration.ProductInfo.Service service, int maxInstances, System.ServiceProcess.ServiceStartMode startMode, string description, string hostRegValueName)
	{
		return new ProcessDescriptor (exe, display, publisher, name, startOrder, stopOrder, service, ProcessInfoType.Service, maxInstances, startMode, description, hostRegValueName);
	}
	/// <summary>
	/// For Gateway, instance 0 drops the "{0:X}" placeholder so the first gateway gets the bare
	/// name; higher instances are shifted down by one so instance 1 formats as 1, matching the
	/// unnumbered base entry. For other services instance 0 formats as 1.
	/// </summary>
	public static ProcessDescriptor CreateServiceInstance (ProcessDescriptor descSrc, int instance)
	{
		ProcessDescriptor desc = Clone (descSrc);

		if (desc.service == Configuration.ProductInfo.Service.Gateway)
		{
			// Fix up the service names for gateway instance 1.
			if (instance == 0)
			{
				desc.Name = desc.Name.Replace("{0:X}",string.Empty);
				desc.Display = desc.Display.Replace("{0:X}",string.Empty);
			}
			else
			{
				// Gateway instance 2 becomes 1 here and is formatted as 1+1 = 2 below, so the
				// numbers continue after the unnumbered first gateway.
				instance--;	// there is no base item added to the list in the collection
			}
		}

		// Format the service display name and the service name.
		desc.Display = string.Format(desc.Display, instance+1);
		// A name with no format item comes back unchanged, so single-instance services keep their
		// name; a stray brace in Name or Display throws FormatException.
		desc.Name = string.Format(desc.Name, instance+1);
		return desc;
	}

	public override string ToString ()
	{
		// Display name followed by the type, e.g. "Fax Viewer Application".
		return this.Display + ' ' + this.Type;
	}
}

/// <summary>
/// ProcessInfo is the base class for ApplicationInfo objects, that abstracts common functionality.
/// </summary>
public abstract class ProcessInfo
{
	public const string WelleTecInstallFolderMacro = @"%welletec%\";
	public const string WelleTecInstallFolderMacro64Bit = @"%(64bit)welletec%\";
	public const string WFInstallFolderMacro = @"%workflow%\";

	private ProcessInfoStatus status;
	private ProcessInfoStatus statusBeforeStop;

	private readonly ProcessDescriptor desc;

	public ProcessInfo(Configuration.ProcessDescriptor desc)
	{
		this.desc = desc;

		this.status = ProcessInfoStatus.Unknown;
		this.statusBeforeStop = ProcessInfoStatus.Unknown;
	}

	/// <summary>
	/// Un-expanded path to executable, as configured in the service descriptor.
	/// May contain RF path variable or be a full path.
	/// </summary>
	public string ExeRaw
	{
		get
		{
			return desc.Exe;
		}
	}

	/// <summary>
	/// Executable file name without path.
	/// </summary>
	public string ExeFile
	{
		get
		{
			return System.IO.Path.GetFileName(desc.Exe);
		}
	}

	/// <summary>
	/// Now uses Product Info Base folder !!
	/// Executable full path name.
	/// Works with %welletec% and %(64bit)welletec% prefixes.
	/// </summary>
	public string ExeFullName
	{
		get
		{
			// Matching is on the lower-cased path, so the macro prefix is found regardless of its
			// case in the descriptor.
			if(this.desc.Exe.ToLower().StartsWith( WelleTecInstallFolderMacro ))
			{
				return System.IO.Path.Combine (ProductInfo.GetBaseFolder(string.Empty), this.desc.Exe.Substring(WelleTecInstallFolderMacro.Length));
			}
			else if (this.desc.Exe.ToLower().StartsWith (WelleTecInstallFolderMacro64Bit))
			{
				// Safe guard for 64 bit OS with Welletec not installed on program files (x86)
				string exeFullname64 = System.IO.Path.Combine (ProductInfo.GetBaseFolder(string.Empty), this.desc.Exe.Substring(WelleTecInstallFolderMacro64Bit.Length));

				// On a base folder under "Program Files (x86)" the 64-bit path is redirected to
				// "Program Files", e.g. "C:\Program Files (x86)\X\a.exe" becomes "C:\Program
				// Files\X\a.exe".
				if(exeFullname64 != null && exeFullname64.Contains("Program Files (x86)"))
				{
					// replace program files (x86) with just program files
					return exeFullname64.Replace("Program Files (x86)","Program Files");
				}
				return exeFullname64;
			}
			else
			{
				// A path without a known macro is passed through as configured.
				return this.desc.Exe;
			}
		}
	}

	/// <summary>
	/// A friendly display name for the application.
	/// </summary>
	public string DisplayName
	{
		get
		{
			return desc.Display;
		}
	}

	/// <summary>
	/// The publisher of the application.
	/// </summary>
	public string Publisher
	{
		get
		{
			return desc.Publisher;
		}
	}

	/// <summary>
	/// Type of process.
	/// </summary>
	public ProcessInfoType Type
	{
		get
		{
			return desc.Type;
		}
	}

	/// <summary>
	/// The application's current status.
	/// </summary>
	public ProcessInfoStatus Status
	{
		get
		{
			return this.status;
		}
		protected set
		{
			this.status = value;
		}
	}

	/// <summary>
	/// The application's status at the time Stop was called.
	/// </summary>
	public ProcessInfoStatus StatusBeforeStop
	{
		get
		{
			return this.statusBeforeStop;
		}
		set
		{
			this.statusBeforeStop = value;
		}
	}

	protected ProcessDescriptor Descriptor
	{
		get
		{
			return desc;
		}
	}

	/// <summary>
	/// Service name. Only valid if ProcessType == Service.
	/// </summary>
	public string ServiceName
	{
		get
		{
			return desc.Name;
		}
	}

	/// <summary>
	/// Process start order.
	/// </summary>
	public int StartOrder
	{
		get
		{
			return desc.StartOrder;
		}
	}
	/// <summary>
	/// Process stop order.
	/// </summary>
	public int StopOrder
	{
		get
		{
			return desc.StopOrder;
		}
	}
	/// <summary>
	/// Update the status of the process by checking to see if it is running.
	/// </summary>
	public abstract void Refresh(System.TimeSpan maxTime);

	/// <summary>
	/// Stop the process.
	/// </summary>
	public abstract void Stop(System.TimeSpan maxTime);

	/// <summary>
	/// Start the process.
	/// </summary>
	public abstract bool Start(bool restore,System.TimeSpan maxTime);

	public override string ToString ()
	{
		return this.Descriptor.ToString();
	}


}	// class ProcessInfo

/// <summary>
/// ApplicationInfo implements the ProcessInfo abstract class for Applications.
/// </summary>
public class ApplicationInfo : ProcessInfo
{
	#region DllImports
	private const uint WM_CLOSE = 16;

	[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError=true)]
	private static extern bool PostMessage(System.IntPtr hWnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam);

	[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError=true)]
	private static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

	[System.Runtime.InteropServices.DllImport("advapi32.dll")]
	private static extern System.IntPtr LockServiceDatabase(System.IntPtr hSCManager);
	#endregion

	protected string windowClassName;

	/// <summary>
	/// Create an ApplicationInfo.
	/// </summary>
	/// <param name="exe">Executable path.</param>
	/// <param name="display">Friendly name.</param>
	/// <param name="windowClassName">To locate the application's window.</param>
	/// <param name="startOrder">order to start the process configurator.</param>
	/// <param name="stopOrder">order to stop the process configurator.</param>
	public ApplicationInfo (
		string exe,
		string display,
		string publisher,
		string windowClassName,
		int startOrder,
		int stopOrder
	)
	: base (ProcessDescriptor.CreateApplication(exe,display,publisher,startOrder,stopOrder))
	{
		this.windowClassName = windowClassName;
	}

	/// <summary>
	/// Determine the application's status.
	/// </summary>
	public override void Refresh (System.TimeSpan maxTime)
	{
		// All members lock on the instance, so Refresh, Stop, Start and Running on one object
		// never overlap.
		lock (this)
		{
			try
			{
				string processLookupName = System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe);

				// Starts from Stopped and flips to Running on the first process whose name matches
				// the executable name without extension, ignoring case, so any instance from any
				// user counts.
				this.Status = ProcessInfoStatus.Stopped;
				System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
				foreach (System.Diagnostics.Process p in processes)
				{
					if (string.Compare(p.ProcessName, processLookupName, true) == 0)
					{
						this.Status = ProcessInfoStatus.Running;
						break;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Every failure is rethrown as ProcessException carrying the display name, the
				// executable name and the executable path.
				throw new WelleTec.Tools.Processes.ProcessException (string.Format ("Error checking status of {0} ({1}): {2}", this.Descriptor.Display, System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe), ex.Message),this.Descriptor.Exe);
			}
		}
	}

	/// <summary>
	/// Shut the application down.
	/// </summary>
	public override void Stop (System.TimeSpan maxTime)
	{
		lock (this)
		{
			try
			{
				Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}",this.DisplayName));
				// Recorded before stopping so that Start with restore relaunches only what was
				// running beforehand.
				this.StatusBeforeStop = this.Status;

				if (windowClassName != null && windowClassName != string.Empty)
				{
					int tryCount = 0;
					// Posts WM_CLOSE to each window of the class found until none remain, giving
					// each 300 ms; the loop gives up after seven posts so a window that ignores
					// the close cannot stall the stop.
					for (System.IntPtr windowHandle = FindWindow (windowClassName, null) ;
						windowHandle != System.IntPtr.Zero;
						windowHandle = FindWindow (windowClassName, null))
					{
						PostMessage (windowHandle, WM_CLOSE, System.IntPtr.Zero, System.IntPtr.Zero);
						System.Threading.Thread.Sleep (300);
						// Post-increment means the break happens on the seventh pass, when the
						// count before the increment is 6.
						if (tryCount++ > 5)
						{
							break;
						}
					}
				}
				else
				{
					string processLookupName = System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe);
					System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
					foreach (System.Diagnostics.Process p in processes)
					{
						if (string.Compare(p.ProcessName, processLookupName, true) == 0)
						{
							bool exited = false;
							try
							{
								if (p.MainWindowHandle != System.IntPtr.Zero)
								{
									bool didClose = false;
									int exitWaitTime = 200;
									// Polls in 200 ms slices up to 10000 ms, that is at most 50
									// waits, and sends the close request only until one is
									// accepted, so the window is not asked repeatedly.
									for (int maxExitWaitTime = 10000, i = 0; ! exited && i < maxExitWaitTime / exitWaitTime; i ++)
									{
										if (! didClose && p.CloseMainWindow()) didClose = true;
										if (p.WaitForExit (exitWaitTime)) exited = true;
									}
								}
								// Reached when there is no main window or the process outlived the
								// polling, so a windowless or hung instance is still ended.
								if (! exited) p.Kill();
							}
							catch (System.InvalidOperationException)
							{
								// This is benign; it occurs when the process was not directly started by us.
								// E.g. Other users' ctrlrf instances.
							}
						}
					}
				}

				// Set to Stopped even when the window-close loop gave up or a process could not be
				// closed, so Status reflects the request rather than a confirmed exit.
				this.Status = ProcessInfoStatus.Stopped;
				Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}",this.DisplayName));
			}
			catch (System.Exception ex)
			{
				Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}",this.DisplayName));
				throw new WelleTec.Tools.Processes.ProcessException (string.Format ("Error while shutting down {0} ({1}): {2}", this.Descriptor.Display, System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe), ex.Message),this.Descriptor.Exe);
			}
		}
	}

	/// <summary>
	/// Start the application.
	/// </summary>
	public override bool Start (bool restore,System.TimeSpan maxTime)
	{
		bool didFireEvent = false;

		lock (this)
		{
			try
			{
				// With restore, only an application seen as Running before Stop is relaunched;
				// without restore it is always started. The return value tells the caller whether
				// a launch took place.
				if (! restore || this.StatusBeforeStop == ProcessInfoStatus.Running)
				{
					Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}",this.DisplayName));
					System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
					psi.FileName = this.ExeFullName;
					psi.ErrorDialog = false;
					psi.UseShellExecute = false;
					psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
					System.Diagnostics.Process.Start (psi);
					// Marked Running as soon as Process.Start returns; the process could still
					// exit right after.
					this.Status = ProcessInfoStatus.Running;
					didFireEvent = true;
					Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Started {0}",this.DisplayName));
				}
			}
			catch (System.Exception ex)
			{
				Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}",this.DisplayName));
				throw new WelleTec.Tools.Processes.ProcessException (string.Format ("Error while starting {0} ({1}): {2}", this.Descriptor.Display, System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe), ex.Message),this.Descriptor.Exe);
			}
		}
		return didFireEvent;
	}

	public bool Running()
	{
		lock(this)
		{
			try
			{
				// With a window class, only a window of that class counts as running; otherwise
				// any process whose name matches the executable name, ignoring case, counts.
				if (this.windowClassName != null && this.windowClassName != string.Empty)
				{
					// Application is optionally identified by it's windows classname.
					if (this.windowClassName != null && this.windowClassName != string.Empty && FindWindow (windowClassName, null) != System.IntPtr.Zero)
					{
						return true;
					}
				}
				else
				{
					// If the option to identify by windows classname is not used, then identify by the executable name.
					string processLookupName = System.IO.Path.GetFileNameWithoutExtension (this.Descriptor.Exe);
					System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
					foreach (System.Diagnostics.Process p in processes)
					{
						if (string.Compare(p.ProcessName, processLookupName, true) == 0)
						{
							return true;
						}
					}
				}
			}
			catch(System.Exception)
			{
				// Errors are traced and reported as not running rather than thrown.
				Diagnostics.EzTrace.ProcessTrace.Verbose(string.Format("Failed to determine if the application {0} is running",this.DisplayName));
			}
			return false;
		}
	}


}	// class ApplicationInfo
