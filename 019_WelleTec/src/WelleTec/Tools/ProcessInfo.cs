/*
 * Wraps a ProcessDescriptor with a live status and the start, stop and refresh operations that act
 * on the running program. ProcessInfo holds the descriptor, resolves install-folder macros in the
 * executable path, and stores both Status and the status seen just before a stop. ApplicationInfo
 * implements the operations for desktop programs, matching running processes by the executable's
 * file name or by a top-level window class. Stop records StatusBeforeStop, so a later Start with
 * restore set relaunches only programs that were running. Each ApplicationInfo operation locks the
 * instance and wraps failures in a ProcessException that carries the executable.
 */
using System;
using System.Diagnostics;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools;
using System.Threading;
using System.IO;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace WelleTec.Tools
{
	public abstract class ProcessInfo
	{
		public abstract void Refresh (TimeSpan maxTime);
		public abstract void Stop (TimeSpan maxTime);
		public abstract bool Start (bool restore, TimeSpan maxTime);
        
        /// <summary>
        /// ExeFullName compares the lower-cased Exe against these prefixes, so they only match
        /// while they are written in lower case.
        /// </summary>
        public const string WelleTecInstallFolderMacro = @"%welletec%\";
        public const string WelleTecInstallFolderMacro64Bit = @"%(64bit)welletec%\";
        public const string WFInstallFolderMacro = @"%workflow%\";
        
		
		private ProcessInfoStatus status, statusBeforeStop;
		private readonly ProcessDescriptor desc;

		public ProcessInfo (ProcessDescriptor desc)
		{
			this.desc = desc;
			status = ProcessInfoStatus.Unknown;
			statusBeforeStop = ProcessInfoStatus.Unknown;
		}
		
		public string ExeRaw
		{
			get { return desc.Exe; }
		}

		public string ExeFile
		{
			get { return Path.GetFileName(desc.Exe); }
		}

		/// <summary>
		/// Example: if the base folder is "C:\Program Files (x86)\W" and Exe is
		/// "%(64bit)welletec%\bin\a.exe", the result is "C:\Program Files\W\bin\a.exe". An Exe
		/// without either macro is returned unchanged.
		/// </summary>
		public string ExeFullName
		{
			get
			{
				if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro))
				{
					return Path.Combine(ProductInfo.GetBaseFolder(string.Empty), desc.Exe.Substring(WelleTecInstallFolderMacro.Length));
				}
				if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro64Bit))
				{
					string ret = Path.Combine(ProductInfo.GetBaseFolder(string.Empty), desc.Exe.Substring(WelleTecInstallFolderMacro64Bit.Length));
					if (ret != null && ret.Contains("Program Files (x86)"))
					{
						return ret.Replace("Program Files (x86)", "Program Files");
					}
					return ret;
				}
				return desc.Exe;
			}
		}

		public string DisplayName
		{
			get { return desc.Display; }
		}

		public string Publisher
		{
			get { return desc.Publisher; }
		}

		public ProcessInfoType Type
		{
			get { return desc.Type; }
		}
		
		public ProcessInfoStatus Status
		{
			get { return status; }
			protected set {status = value; }
		}

		public ProcessInfoStatus StatusBeforeStop
		{
			get { return statusBeforeStop; }
			set { statusBeforeStop = value; }
		}
		
		protected ProcessDescriptor Descriptor
		{
			get { return desc; }
		}
	    
		public string ServiceName
		{
			get { return desc.Name; }
		}

		public int StartOrder
		{
			get { return desc.StartOrder; }
		}

		public int StopOrder
		{
			get { return desc.StopOrder; }
		}

 
		public override string ToString()
		{
			return Descriptor.ToString();
		}
	}

	public class ApplicationInfo : ProcessInfo
	{
		const uint WM_CLOSE = 0x10;
		protected string windowClassName;
		// ----------------------------------------------------------------
		[DllImport("user32.dll", SetLastError=true)]
		static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll", SetLastError=true)]
		static extern IntPtr FindWindow (string lpClassName, string lpWindowName);

		// ----------------------------------------------------------------
		public ApplicationInfo(string exe, string display, string publisher, string windowClassName, 
			int startOrder, int stopOrder) :
			base (ProcessDescriptor.CreateApplication(exe, display, publisher,
				startOrder, stopOrder))		
		{
            this.windowClassName = windowClassName;                        
        }

		// ----------------------------------------------------------------
		public override void Refresh(TimeSpan maxTime)
		{
			// Refresh, Stop, Start and Running all lock this instance, so they do not interleave
			// on the same object.
			lock (this)
			{
				try
				{
					string processName = Path.GetFileNameWithoutExtension(Descriptor.Exe);
					// Stopped is set first so the status stays Stopped when no process matches;
					// the name comparison ignores case, and the extension is dropped from Exe.
					Status = ProcessInfoStatus.Stopped;

					Process[] procs = Process.GetProcesses();
					foreach (Process proc in procs)
					{
						if (String.Compare(proc.ProcessName, processName, true) == 0)
						{
							Status = ProcessInfoStatus.Running;
							break;
						}
					}
				}
				catch (Exception e)
				{
					// The message names the display name and the executable's base name; the raw
					// Exe is passed as the exception's second argument.
					throw new ProcessException(
						String.Format("Error checking status of {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), e.Message),
						Descriptor.Exe);
				}
			}
		}

		// ----------------------------------------------------------------
		public override void Stop(TimeSpan maxTime)
		{
			lock (this)
			{
				try
				{
					EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", DisplayName));
					StatusBeforeStop = Status;
					if (this.windowClassName != null && this.windowClassName != String.Empty)
					{
						int count = 0;
						IntPtr hWnd;
						// Posts WM_CLOSE while a window of the class exists and pauses 300 ms each
						// time. Because count is tested after each post, at most seven posts
						// (about 2.1 s) are made before the loop gives up.
						while ((hWnd = FindWindow (this.windowClassName, null)) != IntPtr.Zero)
						{
							PostMessage (hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
							Thread.Sleep(300);
							if (count++ > 5)
							{
								break;
							}
						}
					}
					else
					{
						string processName = Path.GetFileNameWithoutExtension(Descriptor.Exe);
						Process[] procs = Process.GetProcesses();
						foreach (Process proc in procs)
						{
							if (String.Compare(proc.ProcessName, processName, true) == 0)
							{
								bool exited = false;
								try
								{
									// A process with a main window is asked to close and gets up
									// to 50 waits of 200 ms (10 s). CloseMainWindow is retried
									// until it reports that the message was sent. A windowless
									// process, or one still running after the waits, is killed.
									if (proc.MainWindowHandle != IntPtr.Zero)
									{
										bool waiting = false;
										int waitInterval = 200;
										int maxWaitTime = 10000;
										for (int waited = 0; !exited && waited < maxWaitTime / waitInterval; waited++)
										{
											if (!waiting && proc.CloseMainWindow())
											{
												waiting = true;
											}
											if (proc.WaitForExit(waitInterval))
											{
												exited = true;
											}
										}
									}
									if (!exited)
									{
										proc.Kill();
									}
								}
								catch (InvalidOperationException)
								{
									// No biggie. Got stopped somehow
								}
							}
						}
					}
					Status = ProcessInfoStatus.Stopped;
                    EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", DisplayName));
				}
				catch (Exception e)
				{
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", DisplayName));
					throw new ProcessException(
						String.Format("Error while shutting down {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), e.Message),
						Descriptor.Exe);
				}
			}
		}

		// ----------------------------------------------------------------
		public override bool Start(bool restore, TimeSpan maxTime)
		{
			bool ret = false;
			lock (this)
			{
				try
				{
					// With restore false the program is always launched; with restore true it is
					// launched only when it was Running at the last Stop.
					if (restore == false || StatusBeforeStop == ProcessInfoStatus.Running)
					{
                        EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", DisplayName));
						ProcessStartInfo psi = new ProcessStartInfo();
						psi.FileName = ExeFullName;
						psi.ErrorDialog = false;
						// With UseShellExecute false, the resolved path is started directly as an
						// executable rather than through the shell.
						psi.UseShellExecute = false;
						psi.WindowStyle = ProcessWindowStyle.Normal;
						Process.Start(psi);
						// Status becomes Running as soon as Process.Start returns, without
						// checking the new process.
						Status = ProcessInfoStatus.Running;
						ret = true;
                        EzTrace.ProcessTrace.Verbose(string.Format("Started {0}",DisplayName));
					}
				}
				catch (Exception e)
				{
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", DisplayName));
					throw new ProcessException(
						String.Format("Error while starting {0} ({1}): {2}", Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), e.Message),
						Descriptor.Exe);
				}
			}
			return ret;
		}

		/// <summary>
		/// Unlike Refresh, this checks the window class when one is set and leaves Status
		/// untouched. If the check throws, it returns false instead of raising ProcessException.
		/// </summary>
		public bool Running()
		{
            bool val = false;
			lock (this)
			{
				try
				{
					if (this.windowClassName != null && this.windowClassName != String.Empty)
					{
						if (FindWindow (this.windowClassName, null) != IntPtr.Zero)
						{
							val = true;
						}
					}
					else
					{
						string processName = Path.GetFileNameWithoutExtension(Descriptor.Exe);
						Process[] procs = Process.GetProcesses();
						foreach (Process proc in procs)
						{
							if (String.Compare(proc.ProcessName, processName, true) == 0)
							{
								val = true;
								break;
							}
						}
					}
				}
				catch (Exception)
				{
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to determine if the application {0} is running",
                        DisplayName));                   
				}                
			}
            return val;
		}
	}
}
