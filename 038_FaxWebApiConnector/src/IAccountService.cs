/*
 * Declares account operations: a credential check that reports success as bool and hands back an
 * IPrincipal through an out parameter, sign-out, account creation returning a string, password and
 * provider changes, and a password reset started from identifying info and completed with a token.
 */
using System.Security.Principal;

namespace Fax.WebApi.Connector
{
    public interface IAccountService
    {
        bool TryAuthenticate(string username, string password, string connect, out IPrincipal principal);

        void SignOut();

        string CreateAccount(string displayName, string username, string password, string provider, string faxnumber, string emailAddress, bool userDefined, string[] roles);

        void ChangePassword(string username, string oldPassword, string newPassword);

        void ChangeProvider(string oldUsername, string oldPassword, string newUsername, string newPassword, string newProvider);

        void InitiatePasswordReset(string identifyingInfo);
        
        void CompleteResetPassword(string authToken, string newPassword);
    }
}
