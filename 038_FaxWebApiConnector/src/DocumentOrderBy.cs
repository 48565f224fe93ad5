/*
 * Document sort keys, with None as the zero default value.
 */
namespace Fax.WebApi.Connector
{
	public enum DocumentOrderBy
	{
		None,
		To,
		Destination,
		From,
		Company,
		Status,
		Condition,
		CreateTime,
		TransmitCompleteTime,
		PageCount,
		FolderId,
		BillingCode1,
		BillingCode2,
		IsForwarded,
		IsAnnotated,
		UserName
	}
}
