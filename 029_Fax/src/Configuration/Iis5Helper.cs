using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Fax.Configuration
{
	/// <summary>
	/// The paths built by GetSiteRoot and the SMTP members always name instance 1, whatever
	/// siteName is passed.
	/// </summary>
	public class Iis5Helper : IisHelper
	{
		/// <summary>
		/// Nothing is created here: the default site is taken to exist already, so the call only
		/// rejects other site names with a localized NotImplementedException.
		/// </summary>
		protected override void OnCreateSite(string siteName, string address, int port, bool isFtp)
		{
			if (siteName != DefaultSite)
			{
				throw new NotImplementedException((string)new Fax.Localization.LocalizedString(GetType(), "CreateNonDefaultSiteIsNotSupported", "The use of sites other than the default site is not yet implemented."));
			}
		}
		
		/// <summary>
		/// Reports true for the default site without querying the metabase; any other name throws.
		/// </summary>
		protected override bool OnDoesSiteExist(string siteName)
		{
			if (siteName != DefaultSite)
			{
				throw new NotImplementedException((string)new Fax.Localization.LocalizedString(GetType(), "SiteExistNonDefaultSiteIsNotSupported", "The use of sites other than the default site is not yet implemented."));
			}
			
			return true;
		}
		
		/// <summary>
		/// For the default site the name comes from the web virtual directory subName. For any
		/// other site name, subName is ignored and the first IIsFtpServer child of the FTP service
		/// with a non-null AnonymousUserName is used. If neither yields text, the result falls back
		/// to IUSR_ plus the machine name, e.g. IUSR_SRV01 on a machine named SRV01.
		/// </summary>
		protected override string OnGetAnonymousUser(string siteName, string subName)
		{
			string result = "";
			
			if (siteName == DefaultSite)
			{
				using (DirectoryEntry entry = GetSiteRoot())
				{
					DirectoryEntry virtualDirectory = entry.Children.Find(subName, "IIsWebVirtualDir");
					var anUser = virtualDirectory.Properties["AnonymousUserName"].Value;
					if (anUser != null)
					{
						result = anUser.ToString();
					}
				}
			}
			else
			{
				using (DirectoryEntry siteEntry = new DirectoryEntry(string.Format("IIS://localhost/MSFTPSVC")))
				{
					foreach (DirectoryEntry entry in siteEntry.Children)
					{
						if (entry.SchemaClassName == "IIsFtpServer")
						{
							var anUser = entry.Properties["AnonymousUserName"].Value;
							if (anUser != null)
							{
								result = anUser.ToString();
								break;
							}
						}
					}
				}
			}
			
			if (string.IsNullOrEmpty(result))
			{
				result = "IUSR_" + Environment.MachineName;
			}
			
			return result;
		}
		
		/// <summary>
		/// Creates the virtual directory under the web root from GetSiteRoot, then turns it into an
		/// application. The new entry is committed before AppCreate is invoked so the call works on
		/// a stored node, and the commits after it write the application settings.
		/// </summary>
		protected override void OnCreateApplication(string siteName, string applicationName, string physicalPath)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Web))
			{
				// RefreshCache loads the root's current state before a child is added to it.
				siteRootEntry.RefreshCache();
				using (DirectoryEntry entry = siteRootEntry.Children.Add(applicationName, "IIsWebVirtualDir"))
				{
					entry.Properties["Path"].Value = physicalPath;
					entry.CommitChanges();
					siteRootEntry.CommitChanges();
					entry.Invoke("AppCreate", true);
					entry.CommitChanges();
					siteRootEntry.CommitChanges();
					entry.Close();
				}
				siteRootEntry.Close();
			}
		}
		
		/// <summary>
		/// An application is checked only as a web virtual directory of that name, so a plain
		/// virtual directory also counts as an existing application.
		/// </summary>
		protected override bool OnDoesApplicationExist(string siteName, string applicationName)
		{
			return OnDoesVirtualDirectoryExist(siteName, applicationName);
		}
		
		/// <summary>
		/// Deletion removes the whole virtual directory subtree, application included; the result
		/// is false if no child matched.
		/// </summary>
		protected override bool OnDeleteApplication(string siteName, string applicationName)
		{
			return OnDeleteVirtualDirectory(siteName, applicationName);
		}
		
		protected override void OnSetApplicationPool(string siteName, string applicationName, string pool)
		{
			throw new NotImplementedException();
		}
		
        /// <summary>
        /// Same steps as OnCreateApplication without AppCreate, so the directory gets a Path but no
        /// application.
        /// </summary>
        protected override void OnCreateVirtualDirectory(string siteName, string directoryName, string physicalPath)
        {
            using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Web))
            {
                siteRootEntry.RefreshCache();

                using (DirectoryEntry entry = siteRootEntry.Children.Add(directoryName, "IIsWebVirtualDir"))
                {
                    entry.Properties["Path"].Value = physicalPath;
                    entry.CommitChanges();
                    siteRootEntry.CommitChanges();
                    entry.Close();
                }

                siteRootEntry.Close();
            }
        }
		
		/// <summary>
		/// Mirrors the web version under the FTP root, using the schema class IIsFtpVirtualDir.
		/// </summary>
		protected override void OnCreateFtpVirtualDirectory(string siteName, string directoryName, string physicalPath)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Ftp))
			{
				siteRootEntry.RefreshCache();
				
				using (DirectoryEntry entry = siteRootEntry.Children.Add(directoryName, "IIsFtpVirtualDir"))
				{
					entry.Properties["Path"].Value = physicalPath;
					entry.CommitChanges();
					siteRootEntry.CommitChanges();
					entry.Close();
				}
				
				siteRootEntry.Close();
			}
		}
		
		/// <summary>
		/// FindChild hands back the match still open, and the using block here takes ownership and
		/// disposes it. DeleteTree removes the node with all its children, and the result tells the
		/// caller whether there was anything to delete.
		/// </summary>
		protected override bool OnDeleteVirtualDirectory(string siteName, string directoryName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Web))
			{
				siteRootEntry.RefreshCache();
				
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, directoryName);
				if (foundDirectory != null)
				{
					using (foundDirectory)
					{
						foundDirectory.DeleteTree();
						foundDirectory.Close();
					}
				}
				
				siteRootEntry.Close();
				return (foundDirectory != null);
			}
		}
		
		/// <summary>
		/// FTP counterpart of OnDeleteVirtualDirectory, with the same ownership and return rules.
		/// </summary>
		protected override bool OnDeleteFtpVirtualDirectory(string siteName, string directoryName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Ftp))
			{
				siteRootEntry.RefreshCache();
				
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, directoryName);
				
				if (foundDirectory != null)
				{
					using (foundDirectory)
					{
						foundDirectory.DeleteTree();
						foundDirectory.Close();
					}
				}
				
				siteRootEntry.Close();
				return (foundDirectory != null);
			}
		}
		
		/// <summary>
		/// Unlike the delete and set paths, the root cache is not refreshed before the search. The
		/// found entry is needed only for the null test, so it is disposed at once.
		/// </summary>
		protected override bool OnDoesVirtualDirectoryExist(string siteName, string directoryName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot())
			{
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, directoryName);
				
				if (foundDirectory != null)
				{
					foundDirectory.Dispose();
				}
				return (foundDirectory != null);
			}
		}
		
		/// <summary>
		/// Looks for a child of the SMTP Domain node of instance 1 by case-insensitive name.
		/// </summary>
		protected override bool OnDoesSmtpAliasExist(string domainName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Smtp))
			{
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, domainName);
				
				if (foundDirectory != null)
				{
					foundDirectory.Dispose();
				}
				return (foundDirectory != null);
			}
		}
		
		/// <summary>
		/// Adds an IIsSmtpDomain child under the SMTP Domain node and sets its RouteAction before
		/// committing both child and parent.
		/// </summary>
		protected override void OnCreateSmtpAliasDomain(string domainName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Smtp))
			{
				siteRootEntry.RefreshCache();
				using (DirectoryEntry entry = siteRootEntry.Children.Add(domainName, "IIsSmtpDomain"))
				{
					entry.Properties["RouteAction"].Value = 16;
					entry.CommitChanges();
					siteRootEntry.CommitChanges();
					entry.Close();
				}
				
				siteRootEntry.Close();
			}
		}
		
		protected override bool OnDeleteSmtpAliasDomain(string domainName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Smtp))
			{
				siteRootEntry.RefreshCache();
				
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, domainName);
				if (foundDirectory != null)
				{
					using (foundDirectory)
					{
						foundDirectory.DeleteTree();
						foundDirectory.Close();
					}
				}
				
				siteRootEntry.Close();
				return (foundDirectory != null);
			}
		}

		/// <summary>
		/// GetVirtualDirectory throws when the directory is missing; the entry it returns is left
		/// open here.
		/// </summary>
		protected override void OnSetParentPaths(string siteName, string directoryName, bool enable)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			virtualDirectory.Properties["AspEnableParentPaths"].Value = enable;
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// A null or empty documentNames leaves DefaultDoc untouched, but CommitChanges still runs.
		/// </summary>
		protected override void OnSetDefaultDocument(string siteName, string directoryName, string documentNames)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			if (!string.IsNullOrEmpty(documentNames))
			{
				// Clear first
				virtualDirectory.Properties["DefaultDoc"].Clear();
				// Clearing and then assigning replaces the stored value with the single string
				// given, so any list of names must arrive already combined in documentNames.
				virtualDirectory.Properties["DefaultDoc"].Value = documentNames;
			}
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// The enum's integer value overwrites AccessFlags as a whole, so flags not included in
		/// access are cleared.
		/// </summary>
		protected override void OnSetAccess(string siteName, string directoryName, IisDirectoryAccess access)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			virtualDirectory.Properties["AccessFlags"].Value = (int)access;
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// Unlike OnSetAccess, a missing FTP directory is not an error: nothing is written and no
		/// exception is thrown.
		/// </summary>
		protected override void OnSetFtpAccess(string siteName, string directoryName, IisDirectoryAccess access)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot(IisHelper.SiteType.Ftp))
			{
				siteRootEntry.RefreshCache();
				
				DirectoryEntry foundDirectory = FindChild(siteRootEntry, directoryName);
				
				if (foundDirectory != null)
				{
					using (foundDirectory)
					{
						foundDirectory.Properties["AccessFlags"].Value = (int)access;
						foundDirectory.CommitChanges();
						foundDirectory.Close();
					}
				}
				
				siteRootEntry.Close();
			}
		}
		
		/// <summary>
		/// Each mapping becomes extension, path, integer flags and the verbs, all joined by commas.
		/// For example, extension .fax, path C:\h.dll, flags 5 and verbs GET and POST give
		/// .fax,C:\h.dll,5,GET,POST. Entries already stored are kept.
		/// </summary>
		protected override void OnSetScriptMaps(string siteName, string directoryName, IEnumerable<IisScriptMapping> mappings)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			
			foreach (IisScriptMapping mapping in mappings)
			{
				string scriptMap = string.Format("{0},{1},{2},{3}", mapping.Extension, mapping.Path, (int)mapping.Flags, string.Join(",", mapping.Verbs));
				// Inserting at index 0 puts new maps ahead of existing ones, and because each goes
				// to the front, the last mapping in the sequence ends up first.
				virtualDirectory.Properties["ScriptMaps"].Insert(0, scriptMap);
			}
			
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// Works on the machine-wide MimeMap node rather than on the named site or directory. A
		/// mapping is added only when no stored entry has the same extension under case-sensitive
		/// comparison. The returned list holds just the mappings that were added, so callers can
		/// tell which ones were new.
		/// </summary>
		protected override IList<IisMimeMapping> OnRegisterMimeMaps(string siteName, string directoryName, IEnumerable<IisMimeMapping> mappings)
		{
			List<IisMimeMapping> added = new List<IisMimeMapping>();
			using (DirectoryEntry site = new DirectoryEntry("IIS://localhost/MimeMap"))
			{
				PropertyValueCollection collection = site.Properties["MimeMap"];
				bool found;
				foreach (IisMimeMapping mimeType in mappings)
				{
					found = false;
					
					// Find existing
					foreach (IISOle.IISMimeType item in collection)
					{
						if (item.Extension == mimeType.Extension)
						{
							found = true;
							break;
						}
					}
					
					if (!found)
					{
						// Add
						IISOle.MimeMap item = new IISOle.MimeMap();
						item.Extension = mimeType.Extension;
						item.MimeType = mimeType.MimeType;
						collection.Add(item);
						added.Add(mimeType);
					}
				}
				
				site.CommitChanges();
			}
			
			return added;
		}
		
		/// <summary>
		/// AuthFlags is overwritten with the integer value of access.
		/// </summary>
		protected override void OnSetAuthentication(string siteName, string directoryName, IisAuthenticationAccess access, bool isEnable)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			virtualDirectory.Properties["AuthFlags"].Value = (int)access;
			virtualDirectory.CommitChanges();
		}
		
		protected override void OnSetCredential(string siteName, string directoryName, string userName, string password)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			virtualDirectory.Properties["UNCUserName"].Value = userName;
			virtualDirectory.Properties["UNCPassword"].Value = password;
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// Writes directoryName into the Path property of the web root itself, so the root of
		/// instance 1 serves from that value; no child is added.
		/// </summary>
		protected override void OnSetDefaultApplication(string directoryName)
		{
			using (DirectoryEntry siteRootEntry = GetSiteRoot())
			{
				siteRootEntry.RefreshCache();
				
				siteRootEntry.Properties["Path"].Value = directoryName;
				siteRootEntry.CommitChanges();
				siteRootEntry.Close();
			}
		}
		
		/// <summary>
		/// Both adding and removing test for the exact header string first, so repeated calls leave
		/// at most one copy, and disabling when the header is absent changes nothing; CommitChanges
		/// runs either way.
		/// </summary>
		protected override void OnSetIe7Emulation(string siteName, string directoryName, bool enable)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			if (enable)
			{
				if (!virtualDirectory.Properties["HttpCustomHeaders"].Contains("X-UA-Compatible: IE=EmulateIE7"))
				{
					virtualDirectory.Properties["HttpCustomHeaders"].Add("X-UA-Compatible: IE=EmulateIE7");
				}
			}
			else if (virtualDirectory.Properties["HttpCustomHeaders"].Contains("X-UA-Compatible: IE=EmulateIE7"))
			{
				virtualDirectory.Properties["HttpCustomHeaders"].Remove("X-UA-Compatible: IE=EmulateIE7");
			}
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// The header is added only if that exact string is absent, so a header with the same name
		/// but a different value stays alongside it.
		/// </summary>
		protected override void OnSetCustomHeader(string siteName, string directoryName, string customHeader)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(siteName, directoryName);
			if (!virtualDirectory.Properties["HttpCustomHeaders"].Contains(customHeader))
			{
				virtualDirectory.Properties["HttpCustomHeaders"].Add(customHeader);
			}
			virtualDirectory.CommitChanges();
		}
		
		/// <summary>
		/// Refreshes the web root of instance 1, finds directoryName there and returns the
		/// still-open entry; siteName is used only in the error message.
		/// </summary>
		private DirectoryEntry GetVirtualDirectory(string siteName, string directoryName)
		{
			DirectoryEntry foundDirectory;
			using (DirectoryEntry siteRootEntry = GetSiteRoot())
			{
				siteRootEntry.RefreshCache();
				
				foundDirectory = FindChild(siteRootEntry, directoryName);
				
				siteRootEntry.Close();
			}
			
			if (foundDirectory == null)
			{
				throw new InvalidOperationException((string)new Fax.Localization.LocalizedString(GetType(), "DirectoryNotFound", "Cannot find '{0}' under '{1}'.", directoryName, siteName));
			}
			
			return foundDirectory;
		}
		
		/// <summary>
		/// Scans children in order, comparing names with the invariant culture and ignoring case.
		/// Each child passed over is closed while the match is returned open, so the caller owns
		/// it; null means no child had that name.
		/// </summary>
		private static DirectoryEntry FindChild(DirectoryEntry entry, string childName)
		{
			DirectoryEntry foundChild = null;
			foreach (DirectoryEntry child in entry.Children)
			{
				if (string.Compare(child.Name, childName, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					foundChild = child;
					break;
				}
				
				child.Close();
			}
			return foundChild;
		}
		
		private DirectoryEntry GetSiteRoot(IisHelper.SiteType type = IisHelper.SiteType.Web)
		{
			string iisServiceName;
			string domainName;
			switch (type)
			{
				case IisHelper.SiteType.Web:
					iisServiceName = "W3SVC";
					domainName = "/Root";
					break;
				case IisHelper.SiteType.Ftp:
					iisServiceName = "MSFTPSVC";
					domainName = "/Root";
					break;
				case IisHelper.SiteType.Smtp:
					iisServiceName = "SMTPSVC";
					domainName = "/Domain";
					break;
				default:
					iisServiceName = "W3SVC";
					domainName = "/Root";
					break;
			}
			return new DirectoryEntry(string.Format("IIS://localhost/{0}/1{1}", iisServiceName, domainName));
		}
		
		/// <summary>
		/// Both branches store hostAddress as given; only SmartHostType depends on whether it is
		/// empty.
		/// </summary>
		protected override void OnSetSmtpSmartHost(string hostAddress)
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			if (string.IsNullOrEmpty(hostAddress))
			{
				iis.Properties["SmartHost"].Value = hostAddress; // Deliver message directly to remote SMTP host
				iis.Properties["SmartHostType"].Value = 0;
			}
			else
			{
				iis.Properties["SmartHost"].Value = hostAddress; // Deliver messages to smart host
				iis.Properties["SmartHostType"].Value = 2;
			}
			
			iis.CommitChanges();
		}
		
		/// <summary>
		/// The cast needs MaxMessageSize to hold a boxed int; any other value makes it throw.
		/// </summary>
		protected override int OnGetSmtpMaxMessageSize()
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			return (int)iis.Properties["MaxMessageSize"].Value;
		}
		
		protected override void OnSetSmtpMaxMessageSize(int maxMessageBytes)
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			iis.Properties["MaxMessageSize"].Value = maxMessageBytes;
			iis.CommitChanges();
		}
		
		/// <summary>
		/// Same rule as OnGetSmtpMaxMessageSize, applied to MaxSessionSize.
		/// </summary>
		protected override int OnGetSmtpMaxSessionSize()
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			return (int)iis.Properties["MaxSessionSize"].Value;
		}
		
		protected override void OnSetSmtpMaxSessionSize(int maxSessionBytes)
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			iis.Properties["MaxSessionSize"].Value = maxSessionBytes;
			iis.CommitChanges();
		}
		
		protected override void OnRemoveFromSmtpRelayIpList(string ipAddress)
		{
			var curIpList = GetRelayIpList();
			var needsUpdate = false;
			
			List<object> newItems = new List<object>();
			foreach (var item in curIpList) {
				if (item.ToString() == ipAddress || item.ToString().StartsWith(ipAddress + ",")) {
					needsUpdate = true;
					continue;
				}
				
				newItems.Add(item);
			}
			
			if (needsUpdate) {
				// SetRelayIpList takes an object array, so the kept items are copied into one of
				// exactly the right size.
				var newData = new object[newItems.Count];
				var idx = 0;
				foreach (var item in newItems) {
					newData[idx++] = item;
				}
				
				SetRelayIpList(newData);
			}
		}
		
		/// <summary>
		/// Uses the same match as removal, so the address is skipped when an entry for it exists.
		/// </summary>
		protected override void OnAddToSmtpRelayIpList(string ipAddress)
		{
			var curIpList = GetRelayIpList();
			bool exists = false;
			foreach(var item in curIpList) {
				if (item.ToString() == ipAddress || item.ToString().StartsWith(ipAddress + ",")) {
					exists = true;
				}
			}
			
			if (!exists) {
				// The address is appended after a copy of the current entries, in the plain form
				// given.
				var newIpList = new object[curIpList.Length+1];
				curIpList.CopyTo(newIpList, 0);
				newIpList.SetValue(ipAddress, curIpList.Length);
				SetRelayIpList(newIpList);
			}
		}
		
		/// <summary>
		/// Each granted entry is converted to its string form.
		/// </summary>
		protected override List<string> OnGetSmtpRelayIpList()
		{
			var ipList =  GetRelayIpList();
			return ipList.Cast<object>().Select(dataItem => dataItem.ToString()).ToList();
		}
		
		/// <summary>
		/// RelayIpList holds an object whose IPGrant property is read by late-bound reflection and
		/// returned as an array.
		/// </summary>
		private static Array GetRelayIpList()
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			object IP_Security = iis.Properties["RelayIpList"].Value;
			Type tIPSecurity = IP_Security.GetType();
			return (System.Array)tIPSecurity.InvokeMember("IPGrant", BindingFlags.GetProperty, null, IP_Security, null);
		}
		
		/// <summary>
		/// IPGrant is replaced on a freshly read RelayIpList object, and that object is then
		/// assigned back to the property so that CommitChanges stores it.
		/// </summary>
		private static void SetRelayIpList(object[] newData)
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			object IP_Security = iis.Properties["RelayIpList"].Value;
			Type tIPSecurity = IP_Security.GetType();
			tIPSecurity.InvokeMember("IPGrant", BindingFlags.SetProperty, null, IP_Security, new object[] {newData});
			iis.Properties["RelayIpList"].Value = IP_Security;
			iis.CommitChanges();
		}
		
		/// <summary>
		/// Any failure, including a null SmartHost value, yields an empty string instead of an
		/// exception.
		/// </summary>
		protected override string OnGetSmtpSmartHost()
		{
			DirectoryEntry iis = new DirectoryEntry("IIS://LOCALHOST/SMTPSVC/1");
			try {
				return iis.Properties["SmartHost"].Value.ToString();
			} catch (Exception) {
				return "";
			}
		}
		
	}
}
