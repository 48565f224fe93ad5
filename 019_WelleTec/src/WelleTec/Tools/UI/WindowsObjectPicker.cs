using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// This structure contains the result of a single object.
	/// Client applications should gather the object properties 
	/// that they need from the resulant IDataObject.
	/// </summary>
	public struct WindowsObjectPickerItem
	{
		/// <summary>
		/// In a default struct every field is null. FetchedAttributes and the WinNT parsing both
		/// handle that.
		/// </summary>
		string strName;
		string strPath;
		string strClass;
		string strUpn;
		
		string[] astrFetched;

		/// <summary>Name is the object name such as John Q. Doe</summary>
		public string Name 
		{
			get { return strName; }
			set { strName = value; }
		}

		/// <summary>Path is the ADsPath.  example: LDAP://opic_DC_halcyon/CN=John Q. Doe,CN=Users,DC=opic,DC=fabrikam,DC=com</summary>
		public string Path 
		{
			get { return strPath; }
			set { strPath = value; }
		}

		/// <summary>Class is the FULL ADsPath class such as "user".  Compare this with an udlp locator object class such as "RFClass_Device".</summary>
		public string Class
		{
			get { return strClass; }
			set { strClass = value; }
		}

		/// <summary>UPN is only returned for User objects and is the full User Principle Name: JohnQ.doe@Fabrikam.com</summary>
		public string UPN
		{
			get { return strUpn; }
			set { strUpn = value; }
		}

		/// <summary>FetchedAttributes is used to gather additional custom properties using the olePickData.cs DSOP_SCOPE_INIT_INFOs</summary>
		public string[]	FetchedAttributes
		{
			// When unset, a new empty array is returned on each call, so writing into it changes
			// nothing that is stored.
			get { if( astrFetched == null ) return new string[0]; else return astrFetched; }
			set { astrFetched = value; }
		}

		/// <summary>Domain is the prefix upto the first backslash in an ADsPath WinNT:// path</summary>
		public string Domain
		{
			// Empty when Path is null or is not a WinNT path with two or three segments.
			get { return GetDomain( strPath ); }
		}

		/// <summary>Account is the suffix from the first backslash in an ADsPath WinNT:// path</summary>
		public string Account
		{
			get { return GetAccount( strPath ); }
		}

		public static string GetDomain( string strPath )
		{
			string strDomain = string.Empty;
			string strAccount = string.Empty;
			GetDomainAndUsername( strPath, ref strDomain, ref strAccount );
			return strDomain;
		}
		public static string GetAccount( string strPath )
		{
			string strDomain = string.Empty;
			string strAccount = string.Empty;
			GetDomainAndUsername( strPath, ref strDomain, ref strAccount );
			return strAccount;
		}
		/// <summary>Domain and Account is the "DOMAIN\account" prefix in an ADsPath such as "WinNT://DOMAIN/account"</summary>
		public static void GetDomainAndUsername( string strPath, ref string strDomain, ref string strAccount )
		{
			// A null path leaves both ref arguments as the caller passed them.
			if( strPath == null )
				return;

			System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex( @"WinNT://([^/]+)/([^/]+)$|WinNT://[^/]+/(?<1>[^/]+)/(?<2>[^/]+)$" );
			System.Text.RegularExpressions.MatchCollection matches = re.Matches( strPath );
			foreach( System.Text.RegularExpressions.Match m in matches )
			{
				// Each match must reach the end of the string, so there is at most one and this
				// loop runs once or not at all.
				strDomain = m.Groups[1].Value;
				strAccount = m.Groups[2].Value;
			}
		}
	}

	/// <summary>
	/// This class defines all available scopes of directory
	/// objects visible to a DSObjectPicker that are visible to due to their 
	/// location in the directory.
	/// </summary>
    [CLSCompliant( false )]
	public class WindowsObjectPickerScope
	{
		/// <summary>
		/// Scope settings for the object picker. DCName is never null: the constructors and the
		/// setter store "" instead.
		/// </summary>
		WindowsObjectPickerScopeType scopeType;
		bool bStartingScope;
		WindowsObjectPickerPathFormat pathFormat;
		WindowsObjectPickerCheckbox checkboxes;
		WindowsObjectPickerUplevelFilter filterUplevelBoth;
		WindowsObjectPickerUplevelFilter filterUplevelMixed;
		WindowsObjectPickerUplevelFilter filterUplevelNative;
		WindowsObjectPickerDownlevelFilter filterDownlevel;
		string strDCName;

		public WindowsObjectPickerScope()
		{
			strDCName = "";
		}
		public WindowsObjectPickerScope( 
			WindowsObjectPickerScopeType scopeType, 
			WindowsObjectPickerPathFormat pathFormat,
			WindowsObjectPickerCheckbox checkboxes,
			WindowsObjectPickerUplevelFilter filterUplevelBoth, 
			WindowsObjectPickerUplevelFilter filterUplevelMixed, 
			WindowsObjectPickerUplevelFilter filterUplevelNative, 
			WindowsObjectPickerDownlevelFilter filterDownlevel, 
			string strDCName, 
			bool bStartingScope
			) : this()
		{
			this.scopeType = scopeType;
			this.pathFormat = pathFormat;
			this.checkboxes = checkboxes;
			this.filterUplevelBoth = filterUplevelBoth;
			this.filterUplevelMixed = filterUplevelMixed;
			this.filterUplevelNative = filterUplevelNative;
			// Assigned through the properties so that a null DC name is stored as "".
			this.FilterDownlevel = filterDownlevel;
			this.DCName = strDCName;
			this.bStartingScope = bStartingScope;
		}

		/// <summary>ScopeType determines the directory scope treatment of the scope item.</summary>
		public WindowsObjectPickerScopeType Type
		{
			get { return scopeType; }
			set { scopeType = value; }
		}
		/// <summary>StartingScope sets the specified scope as the starting scope presented when the object picker is launched.</summary>
		public bool StartingScope
		{
			get { return bStartingScope; }
			set { bStartingScope = value; }
		}

		/// <summary>ReturnedPathFormat determines the formatting of the resulant selected object paths comming from a SelectionList</summary>
		public WindowsObjectPickerPathFormat ReturnedPathFormat
		{
			get { return pathFormat; }
			set { pathFormat = value; }
		}
		/// <summary>Checkboxes specify which Enterprise, Mixed, and Native requirements are presented as checkboxes to require additional attributes that need to be fetched.</summary>
		public WindowsObjectPickerCheckbox Checkboxes
		{
			get { return checkboxes; }
			set { checkboxes = value; }
		}

   		/// <summary>FilterUplevelBoth specifies filter flags for uplevel Mixed and Native domain selections.  Uplevel object type filters are limited to MSAD like entries(Domain and OU).</summary>
		public WindowsObjectPickerUplevelFilter FilterUplevelBoth
		{
			get { return filterUplevelBoth; }
			set { filterUplevelBoth = value; }
		}

		/// <summary>FilterUplevelMixed specifies filter flags for uplevel Mixed-mode domain selections.  Uplevel object type filters are limited to MSAD like entries(Domain and OU).</summary>
		public WindowsObjectPickerUplevelFilter FilterUplevelMixed
		{
			get { return filterUplevelMixed; }
			set { filterUplevelMixed = value; }
		}

		/// <summary>FilterUplevelNative specifies filter flags for uplevel Native domain selections.  Uplevel object type filters are limited to MSAD like entries(Domain and OU).</summary>
		public WindowsObjectPickerUplevelFilter FilterUplevelNative
		{
			get { return filterUplevelNative; }
			set { filterUplevelNative = value; }
		}

		/// <summary>FilterDownlevel specifies filter flags for downlevel domains.  Downlevel object type filters are limited to the NT5.x basic entries(Computer, Domain, Group, and User).</summary>
		public WindowsObjectPickerDownlevelFilter FilterDownlevel
		{
			get { return filterDownlevel; }
			set { filterDownlevel = value; }
		}

		/// <summary>DCName specifies the domain controller name for which searches are to be allowed to target.  Leaving DCName="" allows point to point IPC$ browsing of any domain controller or server.</summary>
		public string DCName
		{
			get { return strDCName; }
			// A null value becomes "", so readers never see null.
			set { strDCName = ( value != null ) ? value : ""; }
		}
	}
}
