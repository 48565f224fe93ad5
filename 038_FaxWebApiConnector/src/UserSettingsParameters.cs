/*
 * A serializable set of user-settings options. Boolean flags say whether the password,
 * authentication mode, email address and fax number may change. ItemDescriptor arrays list
 * coversheets, cultures, time zones, printers and action printers. Further members give the
 * available action conditions and action parameters, and every property is a DataMember.
 */
using System.Runtime.Serialization;
namespace Fax.WebApi.Connector
{
	[DataContract(Namespace = "")]
	public class UserSettingsParameters
	{
		[DataMember]
		public bool CanChangePassword
		{
			get;
			set;
		}

		[DataMember]
		public bool CanSwitchToNetworkAuthentication
		{
			get;
			set;
		}

		[DataMember]
		public bool CanChangeEmailAddress
		{
			get;
			set;
		}

		[DataMember]
		public bool CanChangeFaxNumber
		{
			get;
			set;
		}

		[DataMember]
		public ItemDescriptor[] Coversheets
		{
			get;
			set;
		}

		[DataMember]
		public ItemDescriptor[] Cultures
		{
			get;
			set;
		}

		[DataMember]
		public ItemDescriptor[] TimeZones
		{
			get;
			set;
		}

		[DataMember]
		public ItemDescriptor[] Printers
		{
			get;
			set;
		}

		[DataMember]
		public ItemDescriptor[] ActionPrinters
		{
			get;
			set;
		}

		[DataMember]
		public bool IsDefauiltPrinterIdRequired
		{
			get;
			set;
		}

		[DataMember]
		public UserActionCondition[] Conditions
		{
			get;
			set;
		}

		[DataMember]
		public UserActionParameters[] Actions
		{
			get;
			set;
		}
	}
}
