/*
 * Flags that choose which authentication section OnSetAuthentication toggles.
 */
namespace Fax.Configuration
{
	using System;

	[Flags]
	public enum IisAuthenticationAccess
	{
		Anonymous = 1,
		Basic = 2,
		Ntlm = 4,
		Digest = 8
	}
}
