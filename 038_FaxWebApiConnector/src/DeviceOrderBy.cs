/*
 * Device sort keys, with None as the zero default value.
 */
namespace Fax.WebApi.Connector
{
	public enum DeviceOrderBy
	{
		None,
		DisplayName
	}
}
