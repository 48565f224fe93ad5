/*
 * Bit-flag values naming IIS web service extensions, combinable with bitwise OR.
 */
using System;
using System.DirectoryServices;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Install.Base
{
	[Flags]
	public enum IISWebServiceExtension
	{
		ASPNet11 = 1,
		ISAPI = 2,
		ServerSideIncludes = 4,
		ASP = 8,
		ASPNet20 = 16,
		ASPNet40 = 32
	}
}
