namespace Fax.Machine
{
	/// <summary>
	/// .NET Framework versions the installer can tell apart.
	/// </summary>
	public enum DotNetVersion
	{
		V20,
		V30,
		V35,
		V40,

		// The names the IIS helpers give the same versions.
		Net20 = V20,
		Net30 = V30,
		Net40 = V40,
	}
}
