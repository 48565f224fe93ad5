using System;

namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// Specifies certain server access requirements, scoped by individual component.
	/// </summary>
	[Flags]
	public enum ServerAccessRequirements
	{
		/// <summary>
		/// Bit flags. All is 0x07F and leaves out SpecificImageAccess (0x080), which must be ORed
		/// in separately.
		/// </summary>
		None					= 0x000,
		RegistryReadAccess		= 0x001,
		RegistryWriteAccess		= 0x002,
		ShareReadAccess			= 0x004,
		ShareWriteAccess		= 0x008,
		ShareDeleteAccess		= 0x010,
		ImageAllAccess			= 0x020,
		OutgoingAllAccess		= 0x040,
		SpecificImageAccess		= 0x080,
		All						= 0x07F,
	}
}
