using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using TaskWizard;
using Microsoft.Win32;
using WelleTec.Tools.Text;
using WelleTec.Tools.Registry;

namespace CommonInstall
{
	/// <summary>
	/// Provides a version of the <see cref="TaskSettings">Installer</see> that contains
	/// additional command-line parameters that specify the environment.
	/// </summary>
	public class CommonInstallEnvironment : TaskSettings
	{
		// Command-line argument names.
		const string WindowsArg = "windowsVersion";
		const string ServicePackArg = "windowsServicePack";
		const string Is64bitArg = "is64bit";
		const string IsWorkstationArg = "isWorkstation";		

		bool is64bit;
		bool isWorkstation;
		WindowsProduct product;
		Version servicePack;
		WindowsVersion windows;
		int fp;

		/// <summary>
		/// Sequential layout keeps the fields in the native OSVERSIONINFOEX order. CharSet.Auto
		/// picks the Unicode or ANSI width for szCSDVersion, and the size sent to the API has to
		/// match that choice.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct OSVERSIONINFOEX { public  int dwOSVersionInfoSize;public readonly int dwMajorVersion;public readonly int dwMinorVersion;public readonly int dwBuildNumber;public readonly int dwPlatformId;[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]public  readonly string szCSDVersion;public readonly ushort wServicePackMajor; public  readonly  ushort wServicePackMinor; public  readonly  ushort wSuiteMask; public readonly byte wProductType; public readonly byte wReserved; }
		[DllImport("kernel32")]
		static extern bool GetVersionEx(ref OSVERSIONINFOEX osvi);
		/// <summary>
		/// This is the wProductType value for client editions. Servers and domain controllers
		/// report other values.
		/// </summary>
		const int VER_NT_WORKSTATION = 1;
		/// <summary>
		/// Creates an instance and reads the current environment settings that are
		/// not specified on the command line.
		/// </summary>
		public CommonInstallEnvironment()
		{
			// Get the environment first, so we can detect erroneous combinations.
			this.windows = this.RealWindows;
			this.product = this.RealProduct;
			this.servicePack = this.RealServicePack;
			this.is64bit = this.IsReally64Bit;
			this.isWorkstation = this.IsReallyWorkStation;
		}

		/// <summary>
		/// The version of Windows installed on this system.
		/// </summary>
		[Category("System"), Description("The version of Windows installed on this system.")]
		public WindowsVersion Windows
		{
			get { return windows; }
			set
			{
				windows = value;

				// If the new Windows version is not compatible with the current product, just
				// pick the most obvious product.
				if (!IsValidCombination(windows, product))
					product = GetDefaultProduct(windows);
			}
		}

		/// <summary>
		/// The Windows product installed on this system, which is
		/// closely related to the Windows version.
		/// </summary>
		[Category("System"), Description("The Windows product installed on this system, which is closely related to the Windows version.")]
		public WindowsProduct Product
		{
			get { return product; }
			set 
			{
				// If the new product is not compatible with the Windows version, then just
				// raise an exception.
				if (IsValidCombination(windows, value))
					product = value;
				else
					throw new Exception(string.Format("WindowsProduct '{0}' is not valid for WindowsVersion '{1}'.", value, windows));
			}
		}

		/// <summary>
		/// The version of the service pack installed on this system.
		/// </summary>
		[Category("System"), Description("The version of the service pack installed on this system.")]
		public Version ServicePack
		{
			get { return servicePack; }
			set { servicePack = value; }
		}

		/// <summary>
		/// True if this is a 64 bit operating system.
		/// </summary>
		[Category("System"), Description("True if this is a 64 bit operating system.")]
		public bool Is64Bit
		{
			get { return is64bit; }
			set { is64bit = value; }
		}

		/// <summary>
		/// Outlook Version
		/// </summary>
		[Category("System"), Description("Outlook version installed")]
		public int OutlookVersion
		{
			get { return fp; }
			set { fp = value; }
		}
		
		/// <summary>
		/// True if this is a Windows workstation.
		/// </summary>
		[Category("System"), Description("True if this is a Windows workstation.")]
		public bool IsWorkStation
		{
			get { return isWorkstation; }
			set { isWorkstation = value; }
		}

	


		#region .NET methods for detecting runtime environment.

		/// <summary>
		/// The version of Windows installed on this system.
		/// </summary>
		[Category("System"), Description("The version of Windows installed on this system.")]
		public WindowsVersion RealWindows
		{
			get
			{
				WindowsVersion ret = WindowsVersion.WindowsOlder;

				// Only NT-based platforms are mapped, and every other platform stays WindowsOlder.
				// Any version whose major number is 6 or higher and that isn't listed here becomes
				// WindowsNewer.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					if (Environment.OSVersion.Version.Major < 5)
						ret = WindowsVersion.WindowsOlder;
					else if (Environment.OSVersion.Version.Major == 5)
					{
						if (Environment.OSVersion.Version.Minor == 0)
							ret = WindowsVersion.Windows2000;
						else if (Environment.OSVersion.Version.Minor == 1)
							ret = WindowsVersion.WindowsXP;
						else if (Environment.OSVersion.Version.Minor == 2)
							ret = WindowsVersion.Windows2003;
						else
							ret = WindowsVersion.WindowsNewer;
					}
					else if (Environment.OSVersion.Version.Major == 6)
					{
						switch (Environment.OSVersion.Version.Minor)
						{
							case 0:
								ret = WindowsVersion.Windows2008;
								break;
							case 1:
								ret = WindowsVersion.Windows2008R2;
								break;

								//windows server 2012
							case 2:
								ret = WindowsVersion.Windows2012;
								break;
								
							default:
								ret = WindowsVersion.WindowsNewer;
								break;
						}
					}
					else if (Environment.OSVersion.Version.Major > 6)
						ret = WindowsVersion.WindowsNewer;
				}

				return ret;
			}
		}

		/// <summary>
		/// The Windows product installed on this system, which is
		/// closely related to the Windows version.
		/// </summary>
		[Category("System"), Description("The Windows product installed on this system, which is closely related to the Windows version.")]
		public WindowsProduct RealProduct
		{
			get
			{
				WindowsProduct ret = WindowsProduct.None;

				if (this.RealWindows == WindowsVersion.Windows2008 || this.RealWindows == WindowsVersion.Windows2008R2)
				{
					// Vista and Server 2008 share version 6.0, and 2008 R2 shares 6.1 with its
					// client counterpart. Only the product type tells the client and server
					// editions apart.
					ret = (GetVersionEx().wProductType == VER_NT_WORKSTATION) ? WindowsProduct.WindowsVista : WindowsProduct.Windows2008Server;
				}

				if (this.RealWindows == WindowsVersion.Windows2012)
				{
					// Windows 8 and Server 2012 both report version 6.2, so the product type is
					// used here as well.
					ret = (GetVersionEx().wProductType == VER_NT_WORKSTATION) ? WindowsProduct.Windows8 : WindowsProduct.Windows2012Server;
				}

				return ret;
			}
		}


		/// <summary>
		/// The version of the service pack installed on this system.
		/// </summary>
		[Category("System"), Description("The version of the service pack installed on this system.")]
		public Version RealServicePack
		{
			get
			{				
				// Each call queries the operating system again, and any API failure surfaces as a
				// Win32Exception.
				OSVERSIONINFOEX version = GetVersionEx();

				
				// The service pack is built from its major and minor numbers only, for example SP1
				// gives 1.0 and no service pack gives 0.0.
				return new Version(version.wServicePackMajor, version.wServicePackMinor);
			}
		}

		/// <summary>
		/// True if this is a 64 bit operating system.
		/// </summary>
		[Category("System"), Description("True if this is a 64 bit operating system.")]
		public bool IsReally64Bit
		{
			get
			{
				// When the value is missing, the empty default is returned, which reads as not
				// 64-bit. The comparison ignores case.
				return string.Compare(RegistryUtil.GetValue<string>(@"\HKLM\System\CurrentControlSet\Control\Session Manager\Environment", "PROCESSOR_ARCHITECTURE", string.Empty), "AMD64", true) == 0;
			}
		}

		/// <summary>
		/// True if this is a Windows workstation.
		/// </summary>
		[Category("System"), Description("True if this is a Windows workstation.")]
		public bool IsReallyWorkStation
		{
			get
			{
				return GetVersionEx().wProductType == VER_NT_WORKSTATION;
			}
		}

		#endregion

		#region Command line parsing.

		public override void Parse(string[] args)
		{
			// The base settings are parsed first, and the environment overrides below are applied
			// on top of them.
			base.Parse (args);

			// These cases assign the fields directly, so the Product setter's combination check is
			// not applied. Cases that set only the Windows version leave the detected product
			// unchanged.
			if (CommandLine.Contains(args, WindowsArg, true))
			{
				string windowsVerArg = CommandLine.GetOptionValue(args, WindowsArg, (string)null);

				switch (windowsVerArg.ToLower())
				{
					case "older":
						this.windows = WindowsVersion.WindowsOlder;
						break;
					case "2000":
						this.windows = WindowsVersion.Windows2000;
						break;
					case "xp":
						this.windows = WindowsVersion.WindowsXP;
						break;
					case "2003":
						this.windows = WindowsVersion.Windows2003;
						break;
					case "2008":
						this.windows = WindowsVersion.Windows2008;
						this.product = WindowsProduct.Windows2008Server;
						break;
					case "2012":
						this.windows = WindowsVersion.Windows2012;
						this.product = WindowsProduct.Windows2012Server;
						break;
					case "vista":
						this.windows = WindowsVersion.Windows2008;
						this.product = WindowsProduct.WindowsVista;
						break;
					case "newer":
						this.windows = WindowsVersion.WindowsNewer;
						break;
					default:
						throw new InvalidOperationException(string.Format("Unsupported value '{0}' specified for '{1}' command line parameter.", windowsVerArg, WindowsArg));
				}
			}

			if (CommandLine.Contains(args, ServicePackArg, true, -1, true))
			{
				string spArg = CommandLine.GetOptionValue(args, ServicePackArg, true, -1, (string)null);
				// System.Version needs at least a major and minor part, such as "2.0". A bare "2",
				// or text that is not a version, throws here.
				this.servicePack = new Version(spArg);
			}
			
			// When the switch is absent, the detected value passed as the default is kept. This
			// lets each flag be overridden on its own.
			this.is64bit = CommandLine.GetOptionValue<bool>(args, Is64bitArg, this.is64bit);
			this.isWorkstation = CommandLine.GetOptionValue<bool>(args, IsWorkstationArg, this.isWorkstation);
		}

		#endregion

		#region Utility methods.

		private static OSVERSIONINFOEX GetVersionEx()
		{
			OSVERSIONINFOEX osvi = new OSVERSIONINFOEX();
			// Only Windows has GetVersionEx; elsewhere the system reports no service pack and no
			// workstation product type.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return osvi;
			 // GetVersionEx reads dwOSVersionInfoSize to tell which structure layout it was given,
			 // so it must be set before the call or the call fails. Marshal.SizeOf measures the
			 // marshaled layout, including the 64-character szCSDVersion buffer.
			 osvi.dwOSVersionInfoSize = Marshal.SizeOf(osvi);            
            
			if (!GetVersionEx(ref osvi))
            {
                int nError = Marshal.GetLastWin32Error();
                throw new System.ComponentModel.Win32Exception(nError);
            }

			return osvi;
		}

		/// <summary>
		/// Checks that a given version of Windows supports a given product/SKU.
		/// </summary>
		public static bool IsValidCombination(WindowsVersion ver, WindowsProduct prod)
		{
			// Any enum value not listed here throws after the switch rather than returning false.
			switch (ver)
			{
				case WindowsVersion.WindowsOlder:
					return (prod == WindowsProduct.None);

				case WindowsVersion.Windows2000:
					return (prod == WindowsProduct.None);

				case WindowsVersion.WindowsXP:
					return (prod == WindowsProduct.None);

				case WindowsVersion.Windows2003:
					return (prod == WindowsProduct.None);

				case WindowsVersion.Windows2008:
				case WindowsVersion.Windows2008R2:
					
					// 2008 and 2008 R2 accept the same pair of products.
					return (prod == WindowsProduct.Windows2008Server || prod == WindowsProduct.WindowsVista);
				case WindowsVersion.Windows2012:
					return (prod == WindowsProduct.Windows2012Server || prod == WindowsProduct.Windows8);

				case WindowsVersion.WindowsNewer:
					return (prod == WindowsProduct.None);
			}

			throw new InvalidOperationException(string.Format("Unsupported value '{0}' for WindowsVersion.", ver));
		}

		/// <summary>
		/// Gets the default product/SKU for a given version of Windows.
		/// </summary>
		public static WindowsProduct GetDefaultProduct(WindowsVersion ver)
		{
			// Versions without a case here fall through to the exception below the switch.
			switch (ver)
			{
				case WindowsVersion.WindowsOlder:
					return WindowsProduct.None;

				case WindowsVersion.Windows2000:
					return WindowsProduct.None;

				case WindowsVersion.WindowsXP:
					return WindowsProduct.None;

				case WindowsVersion.Windows2003:
					return WindowsProduct.None;

				case WindowsVersion.Windows2008:
				case WindowsVersion.Windows2008R2:
					return WindowsProduct.Windows2008Server;

				case WindowsVersion.Windows2012:
					return WindowsProduct.Windows2012Server;

				case WindowsVersion.WindowsNewer:
					return WindowsProduct.None;
			}

			throw new InvalidOperationException(string.Format("Unsupported value '{0}' for WindowsVersion.", ver));
		}

		#endregion

	}
}
