/*
 * Serializable parameters for a print user action, adding one flag for whether the printer can be
 * set.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract(Namespace = "")]
	public class UserPrintActionParameters: UserActionParameters
	{
		public UserPrintActionParameters(UserAction what, bool canSetCondition)
			: base(what, canSetCondition)
		{
		}

		[DataMember] public bool CanSetPrinter { get; set; }
	}
}
