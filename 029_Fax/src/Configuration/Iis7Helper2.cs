/*
 * Adds FTP handling to the appcmd-based helper. Iis75Helper can create an FTP site with SSL
 * allowed, basic authentication and a read/write rule for all users, maps FTP virtual directories
 * onto the ordinary virtual directory commands, and adds FTP authorization rules built from
 * directory access flags. Iis8Helper keeps all of this except the FTP access override, which it
 * replaces with a method that does nothing.
 */
namespace Fax.Configuration
{
	using System;
	using Fax.Localization;

	public class Iis75Helper : Iis7Helper
	{
		/// <summary>
		/// For FTP, five appcmd calls run in order: create the site bound to the port on all
		/// addresses, allow SSL on the control and data channels, enable basic authentication, and
		/// add an allow rule granting Read,Write to all users. The address argument is used as the
		/// physical path. No step accepts a nonzero exit, so a failure throws and leaves the
		/// earlier steps in place.
		/// </summary>
		protected override void OnCreateSite(string siteName, string address, int port, bool isFtp)
		{
			if (isFtp)
			{
				var args = string.Format("add site /name:\"{0}\" /bindings:ftp://*:{1} /physicalPath:\"{2}\"", siteName, port, address);
				RunAppCmd(args, null);

				args = string.Format("set config -section:system.applicationHost/sites /[name='\"{0}\"'].ftpServer.security.ssl.controlChannelPolicy:\"SslAllow\"", siteName);
				RunAppCmd(args, null);

				args = string.Format("set config -section:system.applicationHost/sites /[name='\"{0}\"'].ftpServer.security.ssl.dataChannelPolicy:\"SslAllow\"", siteName);
				RunAppCmd(args, null);

				args = string.Format("set config -section:system.applicationHost/sites /[name='\"{0}\"'].ftpServer.security.authentication.basicAuthentication.enabled:true", siteName);
				RunAppCmd(args, null);

				args = string.Format("set config \"{0}\" /section:system.ftpserver/security/authorization /+[accessType='Allow',permissions='Read,Write',roles='',users='*'] /commit:apphost", siteName);
				RunAppCmd(args, null);
			}
			else if (siteName != DefaultSite)
			{
				throw new NotImplementedException((string)new LocalizedString(GetType(), "CreateNonDefaultSiteIsNotSupported", "The use of sites other than the default site is not yet implemented."));
			}
		}

		protected override bool OnDoesSiteExist(string siteName)
		{
			var args = string.Format("list site \"{0}\"", siteName);
			var expected = "SITE \"" + siteName + "\"";
			var rc = RunAppCmd(args, expected, (int) AppCmdExitCodes.ExpectedOutputNotFound, 1);
			return rc == 0;
		}

		protected override void OnCreateFtpVirtualDirectory(string siteName, string directoryName, string physicalPath)
		{
			// An FTP virtual directory is created with the same add vdir command as a web one.
			OnCreateVirtualDirectory(siteName, directoryName, physicalPath);
		}

		protected override bool OnDeleteFtpVirtualDirectory(string siteName, string directoryName)
		{
			return OnDeleteVirtualDirectory(siteName, directoryName);
		}

		/// <summary>
		/// Adds an allow rule for all users whose permissions come from BuildAccessPolicyParams,
		/// e.g. Read|Write gives permissions='Read,Write'; AlreadyExists is accepted so a repeated
		/// rule does not throw.
		/// </summary>
		protected override void OnSetFtpAccess(string siteName, string directoryName, IisDirectoryAccess access)
		{
			var param = BuildAccessPolicyParams(access);

			var args = string.Format("set config \"{0}/{1}\" /section:system.ftpserver/security/authorization /+[accessType='Allow',permissions='{2}',users='*'] /commit:apphost", siteName, directoryName, param);
			RunAppCmd(args, null, (int) AppCmdExitCodes.AlreadyExists);
		}
	}

	/// <summary>
	/// With the empty override, FTP permissions come only from the rule that OnCreateSite adds when
	/// it creates the FTP site.
	/// </summary>
	public class Iis8Helper : Iis75Helper
	{
		protected override void OnSetFtpAccess(string siteName, string directoryName, IisDirectoryAccess access)
		{
		}
	}
}
