/*
 * Declares combinable access flags, one bit each; All is 127, the seven bits 1 through 64
 * together.
 */
using System;

namespace WelleTec.Tools
{
	[Flags]
	public enum ServerAccessRequirements
	{
		None				= 0,
		RegistryReadAccess	= 1,
		RegistryWriteAccess	= 2,
		ShareReadAccess		= 4,
		ShareWriteAccess	= 8,
		ShareDeleteAccess	= 16,
		ImageAllAccess		= 32,
		OutgoingAllAccess	= 64,
		All					= 127,
	}
}
