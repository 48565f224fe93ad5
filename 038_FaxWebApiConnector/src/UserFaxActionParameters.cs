/*
 * Serializable parameters for a fax user action; it adds no data members of its own.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract(Namespace = "")]
	public class UserFaxActionParameters: UserActionParameters
	{
		public UserFaxActionParameters(UserAction what, bool canSetCondition)
			: base(what, canSetCondition)
		{
		}
	}
}
