/*
 * Four .NET Framework versions, numbered 0 to 3 in ascending order.
 */
namespace Fax.Machine
{
	public enum DotNetVersion
	{
		V20,
		V30,
		V35,
		V40,
	}
}
