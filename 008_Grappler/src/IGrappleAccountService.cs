/*
 * Declares the WCF account contract: authenticating, creating users, changing passwords, resetting
 * them in an initiating and a completing call, and signing out. Calls made on behalf of a user
 * pass a GrappleApiPrincipal.
 */
using System.ServiceModel;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleAccountService
    {
        [OperationContract]
        GrappleAuthenticationResult Authenticate(GrappleLoginInfo grappleLoginInfo);

        /// <summary>
        /// Create is the only operation here that declares typed faults; a client can catch
        /// FaultException&lt;GrapplerFaults.UniqueRuleFault&gt; and read UniqueValueName.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(GrapplerFaults.UniqueRuleFault), Name = "UniqueRuleFault")]
        [FaultContract(typeof(GrapplerFaults.GeneralFault), Name = "GeneralFault")]
        [FaultContract(typeof(GrapplerFaults.DataTimeoutFault),Name="DataTimeoutFault")]
        string Create(GrappleApiPrincipal principal, GrappleLoginInfo grappleLoginInfo, GrappleUser userInfo);

        [OperationContract]
        void ChangePassword(GrappleApiPrincipal principal, GrappleLoginInfo grappleLoginInfo, string newPassword);

        [OperationContract]
        void InitiatePasswordReset(string identifyingInfo);

        [OperationContract]
        void CompleteResetPassword(string authToken, string newPassword);

        [OperationContract]
        void SignOut(GrappleApiPrincipal grappleApiPrincipal);
    }
}
