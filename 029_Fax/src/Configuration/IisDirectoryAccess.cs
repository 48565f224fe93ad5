/*
 * Flags that BuildAccessPolicyParams turns into access policy names; zero means None.
 */
namespace Fax.Configuration
{
	using System;

	[Flags]
	public enum IisDirectoryAccess
	{
		Read = 1,
		Write = 2,
		Execute = 4,
		Source = 16,
		Script = 512
	}
}
