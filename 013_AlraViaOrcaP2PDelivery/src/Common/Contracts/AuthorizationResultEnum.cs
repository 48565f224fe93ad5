using System.Runtime.Serialization;

namespace AlraVia.Orca.P2PDelivery.Common.Contracts
{
    /// <summary>
    /// Authorization validation results. 
    /// </summary>
    [DataContract]
    public enum AuthorizationResultEnum
    {
        /// <summary>
        /// Valid authoriztion token.
        /// </summary>
        [EnumMember]
        Valid = 0,
        /// <summary>
        /// Invalid token
        /// </summary>
        [EnumMember]
        InvalidAuthorizationToken = 1,
        /// <summary>
        /// The token has expired.
        /// </summary>
        [EnumMember]
        ExpiredAuthorizationToken = 2,
        /// <summary>
        /// Not specified
        /// </summary>
        [EnumMember]
        NotSpecified = 3,

        /// <summary>
        /// Tranmission Id not found.
        /// </summary>
        [EnumMember]
        TokenNotFound = 4
    }
}
