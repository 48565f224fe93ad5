/*
 * Base class for a process or service the installer manages, built around one ProcessDescriptor
 * that it reads but never replaces. Its properties expose the descriptor's values, and ExeFullName
 * turns install-folder macros into real paths. Subclasses supply Refresh, Stop and Start and keep
 * Status current through the protected setter.
 */
using System.IO;

namespace WelleTec.Tools
{
    public abstract class ProcessInfo
	{
		public const string WelleTecInstallFolderMacro = "%welletec%\\";
		public const string WelleTecInstallFolderMacro64Bit = "%(64bit)welletec%\\";
		public const string WFInstallFolderMacro = "%workflow%\\";

		/// <summary>
		/// Both status fields start as Unknown until a subclass sets them.
		/// </summary>
		public ProcessInfo(ProcessDescriptor desc)
		{
			this.desc = desc;
			this.status = ProcessInfoStatus.Unknown;
			this.statusBeforeStop = ProcessInfoStatus.Unknown;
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
		/// Expands the install-folder macros, comparing them without regard to case. The 64-bit
		/// macro points to "Program Files" instead of "Program Files (x86)". If the path has no x86
		/// folder, the expanded path is returned as it is.
		/// </summary>
		public string ExeFullName
		{
            get 
            {
				// The path is lowercased before matching, so any casing of the macro matches and
				// the macro constants must stay lowercase. For example, an uppercased macro
				// followed by bin\svc.exe yields the base folder combined with bin\svc.exe. A path
				// with neither macro is returned unchanged.
				if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro))
				{
					return Path.Combine(ProductInfo.GetBaseFolder(string.Empty), desc.Exe.Substring(WelleTecInstallFolderMacro.Length));
				}
				else if (desc.Exe.ToLower().StartsWith(WelleTecInstallFolderMacro64Bit))
				{
					string path = Path.Combine(ProductInfo.GetBaseFolder(string.Empty), desc.Exe.Substring(WelleTecInstallFolderMacro64Bit.Length));

					if ((path != null) && (path.Contains("Program Files (x86)")))
					{
						return path.Replace("Program Files (x86)", "Program Files");
					}
					return path;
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
			protected set { status = value; }
		}

		/// <summary>
		/// Any caller may set this, unlike Status, which only subclasses can set.
		/// </summary>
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

		public abstract void Refresh(System.TimeSpan maxTime);
		public abstract void Stop(System.TimeSpan maxTime);
		public abstract bool Start(bool restore, System.TimeSpan maxTime);

		public override string ToString()
		{
			return Descriptor.ToString();
		}

		private ProcessInfoStatus status, statusBeforeStop;
		private readonly ProcessDescriptor desc;
	}
}
