using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// What a user may set for one automatic action.
    /// </summary>
    [DataContract(Namespace = "")]
    public class UserActionParameters
    {
        public UserActionParameters(UserAction what, bool canSetCondition)
        {
            What = what;
            CanSetCondition = canSetCondition;
        }

        [DataMember] public UserAction What { get; set; }

        [DataMember] public bool CanSetCondition { get; set; }
    }
}
