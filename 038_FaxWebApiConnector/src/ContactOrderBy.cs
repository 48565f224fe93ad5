/*
 * Contact sort keys, with None as the zero default value.
 */
namespace Fax.WebApi.Connector
{
	public enum ContactOrderBy
	{
		None,
		Name,
		Company,
		FaxNumber,
		PhoneNumber,
		NameAndCompany
	}
}
