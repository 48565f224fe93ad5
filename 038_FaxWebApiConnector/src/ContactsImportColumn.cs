/*
 * Columns that IContactService.Import accepts in its mapping array; DataContract and EnumMember
 * make each value serialize by its member name.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract]
	public enum ContactsImportColumn
	{
		[EnumMember]
		None,
		[EnumMember]
		Name,
		[EnumMember]
		NamePrefix,
		[EnumMember]
		NameFirst,
		[EnumMember]
		NameMiddle,
		[EnumMember]
		NameLast,
		[EnumMember]
		NameSuffix,
		[EnumMember]
		Company,
		[EnumMember]
		FaxNumber,
		[EnumMember]
		PhoneNumber,
        [EnumMember]
        Group
	}
}
