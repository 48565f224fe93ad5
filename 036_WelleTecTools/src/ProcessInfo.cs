/*
 * Gives a common view of an application or service built on a ProcessDescriptor: name and order
 * properties, expansion of install-folder macros into a full executable path, and the last known
 * status. ApplicationInfo implements Refresh, Stop and Start for desktop programs. It finds them
 * either by a top-level window class or by matching process names to the executable's file name.
 * Stop records the prior status in StatusBeforeStop, so a later Start(restore: true) relaunches
 * only programs that were running. Each operation locks on the instance and wraps failures in
 * ProcessException with the display name and executable.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.ComponentModel;
using WelleTec.Tools.Diagnostics;
[assembly: CLSCompliant(true)]
namespace WelleTec.Tools
{
	/// <summary>
	/// Base-class to track common properties of WelleTec services and applications.
	/// </summary>
	public abstract class ProcessInfo
	{
		/// <summary>
		/// Matched against a lowercased copy of Exe, so "%WelleTec%\bin\x.exe" expands to the base
		/// folder combined with "bin\x.exe".
		/// </summary>
		public const string WelleTecInstallFolderMacro = @"%welletec%\";
		public const string WelleTecInstallFolderMacro64Bit = @"%(64bit)welletec%\";
		public const string WFInstallFolderMacro = @"%workflow%\";
		private readonly ProcessDescriptor desc;
		/// <summary>
		/// Starts as Unknown and changes only through the protected setter, which Refresh, Stop and
		/// Start use.
		/// </summary>
		private ProcessInfoStatus status;
		/// <summary>
		/// Written by Stop from the Status value held at that moment, which is not re-checked; read
		/// by Start when restoring.
		/// </summary>
		private ProcessInfoStatus statusBeforeStop;

		public abstract void Refresh(TimeSpan maxTime);
		public abstract void Stop(TimeSpan maxTime);
		public abstract bool Start(bool restore, TimeSpan maxTime);

		public ProcessInfo(ProcessDescriptor desc)
		{
			this.desc = desc;
			this.status = ProcessInfoStatus.Unknown;
			this.statusBeforeStop = ProcessInfoStatus.Unknown;
		}

		public string ExeRaw
		{
			get
			{
				return desc.Exe;
			}
		}

		public string ExeFile
		{
			get
			{
				return Path.GetFileName(desc.Exe);
			}
		}

		public string ExeFullName
		{
			get
			{
                // The rest of the path after the macro keeps its original case because Substring
                // works on the unlowered Exe. A null Exe throws here.
                if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro))
                {
                    return Path.Combine(ProductInfo.GetBaseFolder(), desc.Exe.Substring(WelleTecInstallFolderMacro.Length));
                }
                else if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro64Bit))
                {
                    //
                    // Use the path for the 64 bit version of the WelleTec folder
                    //
                    string test = Path.Combine(ProductInfo.GetBaseFolder(), desc.Exe.Substring(WelleTecInstallFolderMacro64Bit.Length));
                    // For the 64-bit macro, "Program Files (x86)" in the base folder is rewritten
                    // to "Program Files"; if the base folder does not contain it, the expanded
                    // path is returned as it is.
                    if (test != null && test.Contains(@"Program Files (x86)"))
                        return test.Replace(@"Program Files (x86)",@"Program Files");
                    return test;

                }
                // Paths without a recognised macro are returned exactly as stored, relative or
                // absolute.
                return desc.Exe;
			}
		}

        public string DisplayName
        {
            get
            {
                return desc.Display;
            }
        }

        public string Publisher
        {
            get
            {
                return desc.Publisher;
            }
        }

		public ProcessInfoType Type
		{
			get
			{
				return desc.Type;
			}
		}

		public ProcessInfoStatus Status
		{
			get
			{
				return status;
			}
			protected set
			{
				this.status = value;
			}
		}

		public ProcessInfoStatus StatusBeforeStop
		{
			get
			{
				return statusBeforeStop;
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
				return this.desc;
			}
		}

		public string ServiceName
		{
			get
			{
				return this.desc.Name;
			}
		}

		public int StartOrder
		{
			get
			{
				return this.desc.StartOrder;
			}
		}

		public int StopOrder
		{
			get
			{
				return this.desc.StopOrder;
			}
		}

        public override string ToString()
        {
            return Descriptor.ToString();
        }
	}

	public class ApplicationInfo : ProcessInfo
	{
		// Declaration for PostMessage method to close window
		[DllImport("user32.dll", SetLastError=true)]
		static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		// Declaration for FindWindow method to find handle, given name of the window 
		[DllImport("user32.dll", SetLastError=true)]
		static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		
		// Constant of the Win32 Message used
		const UInt32 WM_CLOSE = 0x0010;   

		/// <summary>
		/// When non-empty, Stop and Running locate the program by FindWindow on this class;
		/// otherwise they match process names. Refresh always matches process names.
		/// </summary>
		protected string windowClassName;

		public ApplicationInfo(string exe, string display, string publisher, string windowClassName, int startOrder, int stopOrder) : base(ProcessDescriptor.CreateApplication(exe, display, publisher, startOrder, stopOrder))
		{
			this.windowClassName = windowClassName;
		}

		/// <summary>
		/// Sets Stopped first and then Running on the first process whose name equals the exe file
		/// name without extension, ignoring case; for example, "%welletec%\Tool.exe" matches
		/// process "tool".
		/// </summary>
		public override void Refresh(TimeSpan maxTime)
		{
			lock(this)
			{
				try
				{
					string serviceName = Path.GetFileNameWithoutExtension(this.Descriptor.Exe);
					Status = ProcessInfoStatus.Stopped;

					Process[] servers = Process.GetProcesses();
					foreach(Process server in servers)
					{
						if ( String.Compare(server.ProcessName, serviceName, true) == 0 )
						{
							Status = ProcessInfoStatus.Running;
							break;
						}
					}
				}
				catch(Exception ex)
				{
					throw new ProcessException(String.Format("Error checking status of {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), ex.Message), Descriptor.Exe);
				}
			}
		}

		public override void Stop(TimeSpan maxTime)
		{
			lock(this)
			{
				IntPtr processWindow;
				int attempts=0;
				try
				{
					EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", this.DisplayName));
					// Captured before anything is closed, so Start(restore: true) can decide
					// whether to relaunch.
					StatusBeforeStop = Status;
					if(windowClassName != null && windowClassName != string.Empty)
					{
						// Find the Win32 window and, while there is one, send it the message to close.
						while((processWindow = FindWindow(windowClassName,null)) != IntPtr.Zero)
						{
							// The window is looked up again after each post and 300 ms sleep. If
							// it survives every try, the loop just ends and Status is still set to
							// Stopped below.
							PostMessage(processWindow,WM_CLOSE,IntPtr.Zero,IntPtr.Zero);

							// Wait a little while
							System.Threading.Thread.Sleep(300);

							// Quit after 7 tries
							if(attempts++ > 5)
								break;
						}
					}
					else
					{
						// Every matching process is handled, not only the first one.
						string serviceName = Path.GetFileNameWithoutExtension(Descriptor.Exe);

						Process[] servers = Process.GetProcesses();
						foreach(Process server in servers)
						{
							if ( String.Compare(server.ProcessName, serviceName, true) == 0 )
							{
								bool exited = false;
								// InvalidOperationException, such as from a process that has
								// already exited, is swallowed so the remaining matches are still
								// processed.
								try
								{
									//Make sure it is not running with no UI
									if(server.MainWindowHandle != IntPtr.Zero)
									{
										bool windowCloseAttempted = false;
										int retryTime = 200;
										int maxTotalWaitTime = 10000;	//Wait 10 Seconds max
										// 10000 / 200 gives at most 50 rounds of 200 ms.
										// CloseMainWindow is retried until it returns true once,
										// and after that the loop only waits.
										for( int i=0; !exited && i < maxTotalWaitTime / retryTime; i++ )
										{
											//Can only close it if the window is ready
											//Need to try multiple times because the MainWindowHandle may not have been properly initialized for process.
											if (!windowCloseAttempted && server.CloseMainWindow())
												windowCloseAttempted = true;
										
											//Wait a little bit for it to exit, loop to try again
											if (server.WaitForExit(retryTime))
												exited = true;
										}
									}
									// Processes with no main window, or that did not exit within
									// the wait, are killed.
									if(!exited)
										server.Kill();
								}
								catch(InvalidOperationException)
								{
								}
							}
						}
					}
					Status = ProcessInfoStatus.Stopped;
					EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", this.DisplayName));
				}
				catch(Exception ex)
				{
					EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", this.DisplayName));
					throw new ProcessException(String.Format("Error while shutting down {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), ex.Message), Descriptor.Exe);
				}
			}
		}

		/// <summary>
		/// With restore false it always launches. With restore true it launches only if
		/// StatusBeforeStop is Running. It returns true only when it launched something.
		/// </summary>
		public override bool Start(bool restore, TimeSpan maxTime)
		{
			bool started = false;
			lock(this)
			{
				try
				{
					if(!restore || StatusBeforeStop == ProcessInfoStatus.Running)
					{
						EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", this.DisplayName));
						// ExeFullName supplies the macro-expanded path, and with UseShellExecute
						// false it must name an executable directly.
						Process process = System.Diagnostics.Process.Start(new ProcessStartInfo()
						{ 
							FileName=this.ExeFullName  
						  , ErrorDialog=false 
						  , UseShellExecute=false 
						  , WindowStyle=ProcessWindowStyle.Normal 
						});
						// Status becomes Running as soon as Process.Start returns, without
						// checking that the process stays up.
						Status = ProcessInfoStatus.Running;
						started = true;
						EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", this.DisplayName));
					}
				}
				catch(Exception ex)
				{
					EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", this.DisplayName));
					throw new ProcessException(String.Format("Error while starting {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), ex.Message), Descriptor.Exe);
				}
			}
			return started;
		}

		/// <summary>
		/// A fresh check that leaves Status untouched; errors are only traced, and the method then
		/// returns false.
		/// </summary>
		public bool Running()
		{
			lock(this)
			{
				try
				{
					// Find the Win32 window
					if(windowClassName != null && windowClassName != string.Empty)
						return FindWindow(windowClassName,null) != IntPtr.Zero;
					else
					{
						string serviceName = Path.GetFileNameWithoutExtension(Descriptor.Exe);

						Process[] servers = Process.GetProcesses();
						foreach(Process server in servers)
						{
							if ( String.Compare(server.ProcessName, serviceName, true) == 0 )
								return true;
						}
					}
				}
				catch(Exception){
					EzTrace.ProcessTrace.Verbose(string.Format("Failed to determine if the application {0} is running", this.DisplayName));
				}
				return false;
			}
		}
	}
}
