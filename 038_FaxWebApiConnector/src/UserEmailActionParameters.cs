/*
 * Serializable parameters for an email user action, adding flags for whether the address can be
 * set and the fax included.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract(Namespace = "")]
	public class UserEmailActionParameters: UserActionParameters
	{
		public UserEmailActionParameters(UserAction what, bool canSetCondition)
			: base(what, canSetCondition)
		{
		}

		[DataMember] public bool CanSetEmailAddress { get; set; }

		[DataMember] public bool CanIncludeFax { get; set; }
	}
}
