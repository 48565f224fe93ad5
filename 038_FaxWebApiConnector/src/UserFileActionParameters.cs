/*
 * Serializable parameters for a file user action, adding a Path string that stays null until
 * assigned.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract(Namespace = "")]
	public class UserFileActionParameters: UserActionParameters
	{
		public UserFileActionParameters(UserAction what, bool canSetCondition)
			: base(what, canSetCondition)
		{
		}

		[DataMember] public string Path { get; set; }
	}
}
