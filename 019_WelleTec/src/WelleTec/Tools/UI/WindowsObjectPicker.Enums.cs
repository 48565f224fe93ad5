using System;
using System.Windows.Forms;
using CultureInfo=System.Globalization.CultureInfo;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Specifies checkbox options for a Windows Object Picker.
	/// </summary>
	[CLSCompliant(false)]
	[Flags]
	public enum WindowsObjectPickerCheckbox : uint
	{
		/// <summary>
		/// Bit flags. All is 0x03C0, which is exactly Users | Groups | Computers | Contacts.
		/// </summary>
		Users			= 0x0040,
		Groups			= 0x0080,
		Computers		= 0x0100,
		Contacts		= 0x0200,
		All				= 0x03C0,
	}

	/// <summary>
	/// Specifies downlevel filters for a Windows Object Picker.
	/// </summary>
	[CLSCompliant(false)]
	public enum WindowsObjectPickerDownlevelFilter : uint
	{
		/// <summary>
		/// Every value carries the 0x80000000 bit, so ORing filters keeps it set. For example,
		/// Users | Computers gives 0x80000009.
		/// </summary>
		Users					= 0x80000001,
		LocalGroups				= 0x80000002,
		GlobalGroups			= 0x80000004,
		Computers				= 0x80000008,
		World					= 0x80000010,
		AuthenticatedUser		= 0x80000020,
		Anonymous				= 0x80000040,
		Batch					= 0x80000080,
		CreatorOwner			= 0x80000100,
		CreatorGroup			= 0x80000200,
		Dialoup					= 0x80000400,
		Interactive				= 0x80000800,
		Network					= 0x80001000,
		Service					= 0x80002000,
		System					= 0x80004000,
		ExcludeBuiltinGroups	= 0x80008000,
		TerminalServer	        = 0x80010000,
		AllWellknownSids	    = 0x80020000,
		LocalService	        = 0x80040000,
		NetworkService	        = 0x80080000,
		RemoteLogon	            = 0x80100000,
	}

	/// <summary>
	/// Specifies path formatting options for a Windows Object Picker.
	/// </summary>
	[CLSCompliant(false)]
	[Flags]
	public enum WindowsObjectPickerPathFormat : uint
	{
		/// <summary>
		/// Bit flags. 0x0001 is not used.
		/// </summary>
		WinNT					= 0x0002,
		LDAP					= 0x0004,
		GC						= 0x0008,
		SID						= 0x0010,
		DownlevelBuiltinPath	= 0x0020,
	}

	/// <summary>
	/// Specifies scope filters for a Windows Object Picker.
	/// </summary>
	[CLSCompliant(false)]
	[Flags]
	public enum WindowsObjectPickerScopeType : uint
	{
		/// <summary>
		/// Bit flags. One value may combine several scopes, for example TargetComputer | Workgroup
		/// gives 0x0081.
		/// </summary>
		TargetComputer				= 0x0001,
		UplevelJoinedDomain			= 0x0002,
		DownlevelJoinedDomain		= 0x0004,
		EnterpriseDomain			= 0x0008,
		GlobalCatalog				= 0x0010,
		ExternalUplevelDomain		= 0x0020,
		ExternalDownlevelDomain		= 0x0040,
		Workgroup					= 0x0080,
		UserEnteredUplevelScope		= 0x0100,
		UserEnteredDownlevelScope	= 0x0200,
	}

	/// <summary>
	/// Specifies uplevel filters for a Windows Object Picker.
	/// </summary>
	[CLSCompliant(false)]
	[Flags]
	public enum WindowsObjectPickerUplevelFilter : uint
	{
		/// <summary>
		/// Bit flags. The DL and SE pairs select distribution and security variants of each group
		/// kind separately.
		/// </summary>
		AdvancedView			= 0x0001,
		Users					= 0x0002,
		BuiltinGroups			= 0x0004,
		WellKnownPrincipals		= 0x0008,
		UniversalGroupsDL		= 0x0010,
		UniversalGroupsSE		= 0x0020,
		GlobalGroupsDL			= 0x0040,
		GlobalGroupsSE			= 0x0080,
		DomainLocalGroupsDL		= 0x0100,
		DomainLocalGroupsSE		= 0x0200,
		Contacts				= 0x0400,
		Computers				= 0x0800,
	}
}
