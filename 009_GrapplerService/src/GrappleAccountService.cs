using Grappler;
using WelleTec.Tools;
using System;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Authentication;

namespace GrapplerService
{
    /// <summary>
    /// Provides a web service for authenticating Web users
    /// </summary>
    public class GrappleAccountService : IGrappleAccountService
    {
        /// <summary>
        /// Authenticates a user name and password for users in the WelleTec database
        /// </summary>
        /// <param name="loginInfo">User name and password of the user to authenticate</param>
        /// <returns>Returns information about the user,
        /// or throws a System.Security.Authentication.AuthenticationException
        /// exception if the user credentials are invalid.</returns>
        public GrappleAuthenticationResult Authenticate(GrappleLoginInfo loginInfo)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                User user = null;
                // A backslash in the username selects Windows account validation; names without
                // one are matched directly against the stored UserID and Password columns. The
                // password is decrypted only on the Windows path.
                if (loginInfo.Username.Contains("\\"))
                {
                    // Use Windows Authentication and local account db
                    if (WelleTec.Tools.Credentials.ServiceCredentials.Validate("", loginInfo.Username, GrappleCryptography.Decrypt(loginInfo.Password)))
                    {
                        string sid = WelleTec.Tools.Credentials.ServiceCredentials.GetAccountSid("", loginInfo.Username);
                        // The row is found by account SID, not by UserID. SingleOrDefault throws
                        // if two rows share the SID.
                        user = context.Users.SingleOrDefault(u => u.SID == sid);
                    }
                }
                else
                {
                    // Use this path if the user is not authenticated via a domain machine
                    user = context.Users.SingleOrDefault(u => string.Compare(u.UserID, loginInfo.Username, StringComparison.InvariantCultureIgnoreCase) == 0 && u.Password == loginInfo.Password);
                }

                // A failed Windows validation and a missing row both end here as null, so the
                // caller cannot tell them apart.
                if (user == null)
                    throw new AuthenticationException("Incorrect username or password.");

                GrappleAuthenticationResult authResult = new GrappleAuthenticationResult()
                {
                    AuthenticationProvider = "WelleTec",
                    UserId = user.handle.ToString(CultureInfo.InvariantCulture),
                    UserName = user.UserID,
                    UserRoles = GetRoles(user)
                };

                ServiceHelper.WriteAuditData(new GrappleApiPrincipal(new GrappleApiIdentity(authResult.UserName, authResult.AuthenticationProvider, authResult.UserId), authResult.UserRoles), Audit.AuditActions.Login, Audit.AuditType.None, "");

                return authResult;
            }
        }

        /// <summary>
        /// Create a new WelleTec User using the given values
        /// </summary>
        /// <param name="principal">Caller info</param>
        /// <param name="loginInfo">Values for the UserID and Password in the new account.</param>
        /// <param name="userInfo">Values for the Display Name, email, and faxe number for the new account</param>
        /// <returns>WelleTec user ID for the added account.</returns>
        /// <remarks>if Roles contains value of "Admin", the account will have the admin flag set.</remarks>
        public string Create(GrappleApiPrincipal principal, GrappleLoginInfo loginInfo, GrappleUser userInfo)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                try
                {
                    // The new user starts as a copy of the row whose UserID is "default" (any
                    // case). Single throws if that row is missing or duplicated, and that
                    // exception is not one of the two caught below.
                    User user = new User(context.Users.Single(u => string.Compare(u.UserID, "default", StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        // Values are cut to fixed widths: 21 for UserID, 28 for the display name,
                        // 255 for email and 21 for fax. A 30-character username keeps its first 21
                        // characters. A null value throws here.
                        UserID = loginInfo.Username.Substring(0, Math.Min(loginInfo.Username.Length, 21)),
                        UserName = userInfo.DisplayName.Substring(0, Math.Min(userInfo.DisplayName.Length, 28)),
                        Password = loginInfo.Password,
                        EmailAddr = userInfo.EmailAddress.Substring(0, Math.Min(userInfo.EmailAddress.Length, 255)),
                        UserDIDNumber = userInfo.FaxNumber.Substring(0, Math.Min(userInfo.FaxNumber.Length, 21)),
                    };
                    // "admin" in any case sets bit 0x01 of UserFlags.
                    if (loginInfo.Roles.Contains("Admin", StringComparer.InvariantCultureIgnoreCase))
                    {
                        user.UserFlags |= 0x01;
                    }
                    if (!string.IsNullOrEmpty(userInfo.Group))
                    {
                        // Single throws if no group has this ID. An empty or null Group keeps the
                        // GroupID copied from the default user.
                        user.GroupID = context.Groups.Single(g => string.Compare(g.GroupID, userInfo.Group, StringComparison.InvariantCultureIgnoreCase) == 0).handle;
                    }
                    context.Users.Add(user);
                    context.SaveChanges();
                    ServiceHelper.WriteAuditData(principal, Audit.AuditActions.Added, Audit.AuditType.User, loginInfo.Username);
                    // The handle is read after SaveChanges so any value the store assigned is
                    // returned.
                    return user.handle.ToString(CultureInfo.InvariantCulture);
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException e)
                {
                    throw ServiceHelper.TranslateSqlException(e, "UserId");
                }
                catch (DbEntityValidationException e)
                {
                    throw ServiceHelper.TranslateSqlException(e);
                }
            }
        }

        /// <summary>
        /// Changes the user's password to a new password (Must have existing username/password in LoginInfo to do so)
        /// </summary>
        /// <param name="loginInfo">LoginInfoUsed to authenticate the user</param>
        /// <param name="newPassword">new password string</param>
        public void ChangePassword(GrappleApiPrincipal principal, GrappleLoginInfo loginInfo, string newPassword)
        {
            loginInfo.Username = loginInfo.Username.ToLower();
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                // The username is lowered and compared with ==. Authenticate uses a
                // case-insensitive compare instead.
                User user = context.Users.SingleOrDefault(u => u.UserID == loginInfo.Username && u.Password == loginInfo.Password);

                if (user == null)
                    throw new InvalidOperationException("Incorrect username or password.");

                user.Password = GrappleCryptography.Encrypt(newPassword);
                context.SaveChanges();
                ServiceHelper.WriteAuditData(principal, Audit.AuditActions.Modified, Audit.AuditType.User, loginInfo.Username);
            }
        }

        /// <summary>
        /// Sends an email with password reset link.
        /// </summary>
        /// <param name="identifyingInfo">User ID or email address of account to reset</param>
        public void InitiatePasswordReset(string identifyingInfo)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                // This matches either UserID or email in any case. If several rows match,
                // SingleOrDefault throws. That happens outside the try, so the caller gets that
                // exception rather than the generic one.
                User user = context.Users.SingleOrDefault(u => u.UserID.ToLower() == identifyingInfo.ToLower() || u.EmailAddr.ToLower() == identifyingInfo.ToLower());
                if (user == null)
                {
                    throw new InvalidOperationException("User account not found.");
                }

                try
                {
                    // Add the new token, then garbage-clean old tokens
                    DateTime now = DateTime.Now.ToUniversalTime();
                    // Tokens live 24 hours from UTC now. The email text also states 24 hours, so
                    // change both together.
                    DateTime expiry = now + TimeSpan.FromHours(24);
                    Guid guid = Guid.NewGuid();
                    context.AuthTokens.Add(new AuthToken() { ExpirationTime = expiry, TokenGUID = guid, User = user });
                    // Expired tokens of every user are removed in the same SaveChanges that stores
                    // the new one.
                    foreach (AuthToken expired in context.AuthTokens.Where(token => token.ExpirationTime < now))
                        context.AuthTokens.Remove(expired);
                    // The token is committed before any mail is sent. If sending fails, the token
                    // stays stored and still works.
                    context.SaveChanges();

                    // Email the link to the user, as well as the username
                    Microsoft.Win32.RegistryKey inlKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WelleTec\Production\INL");
                    Microsoft.Win32.RegistryKey installKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WelleTec\Install");
                    if (inlKey == null || installKey == null)
                    {
                        throw new InvalidOperationException(@"Error reading HKLM\Software\WelleTec\Production\INL\... or HKLM\Software\WelleTec\Install\RFServerName.");
                    }
                    object smtpValue = inlKey.GetValue("SMTPHost");

                    // GetValue returns null when SMTPHost is absent. ToString then throws, and the
                    // catch below turns that into the generic message.
                    if (smtpValue.ToString().Length < 1)
                    {
                        throw new InvalidOperationException("SMTP hostname for the eTransport service is empty - please make sure that a valid smtp hostname is configured.");
                    }

                    object machineNameValue = installKey.GetValue("RFServerName");
                    // The triple quotes wrap the URL in literal double quotes in the body. The
                    // guid uses its default hyphenated format, which the Guid constructor in
                    // CompleteResetPassword parses.
                    string passwordResetLink = $@"""http://{machineNameValue}/WebClient/WebClient.dll/?COMPLETEPASSWORDRESET&token={guid}""";

                    string emailSubject = string.Format("Confirm New Password Request for [{0}]", user.UserID);
                    string emailBody = string.Format("Please confirm your request to reset the password for WelleTec User ID [{0}].  Click the link below or paste it into your web browser and then follow the instructions when they appear.\n\rNote: This link will expire in 24 hours and can only be used once.\n\r{1}\n\rIf you did not make this request or if you no longer want to reset your password, you can ignore this email and your password will not be changed.", user.UserID, passwordResetLink);
                    // The message is addressed from and to the account's own email address.
                    MailMessage message = new MailMessage(user.EmailAddr, user.EmailAddr)
                    {
                        Subject = emailSubject,
                        Body = emailBody
                    };
                    SmtpClient mailer = new SmtpClient(smtpValue.ToString())
                    {
                        Credentials = CredentialCache.DefaultNetworkCredentials
                    };
                    mailer.Send(message);

                    return;
                }
                catch (Exception)
                {
                    // Every failure in the block, including registry, token and SMTP errors,
                    // becomes this one message, and the original exception is dropped.
                    throw new InvalidOperationException("Initiate password reset did not complete correctly.");
                }
            }
        }

        /// <summary>
        /// Sets the user's password based on an auth token contained in a forgotten password email.
        /// </summary>
        /// <param name="authToken">string from the email containing the token.</param>
        /// <param name="newPassword">string that will become the new password.</param>
        /// <remarks>If this method is being used, it means that the current user was generating a new login key as if
        /// he/she had previously forgotten his/her password, and AuthToken will be compared against the entries in
        /// the passwordReset table.</remarks>
        public void CompleteResetPassword(string authToken, string newPassword)
        {
            if (string.IsNullOrEmpty(authToken))
            {
                throw new InvalidOperationException("Cannot perform operation with empty token.");
            }

            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                try
                {
                    DateTime now = DateTime.Now.ToUniversalTime();
                    // Malformed token text throws FormatException here. The catch below reports
                    // its message.
                    Guid authTokenGuid = new Guid(authToken);
                    // The token must be unexpired at this moment. Both expiry times are UTC,
                    // matching what InitiatePasswordReset stores.
                    AuthToken identifiedToken = context.AuthTokens.SingleOrDefault(token => token.TokenGUID == authTokenGuid && token.ExpirationTime > now);
                    if (identifiedToken == null)
                    {
                        throw new InvalidOperationException("Invalid or expired token passed in for resetting password.");
                    }

                    User user = context.Users.SingleOrDefault(u => u.handle == identifiedToken.OwnerId);
                    if (user == null)
                    {
                        throw new InvalidOperationException("User associated to the token no longer exists.");
                    }

                    user.Password = GrappleCryptography.Encrypt(newPassword);
                    // The token is removed in the same SaveChanges as the password change, so a
                    // token works once.
                    context.AuthTokens.Remove(identifiedToken);
                    context.SaveChanges();
                    return;
                }
                catch (Exception e)
                {
                    // This also wraps the "invalid or expired" and "no longer exists" exceptions
                    // thrown above, prefixing their text.
                    throw new InvalidOperationException("Could not complete the reset password process due to: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Clears out any temporary data for the current user and logs the sign-out operation.
        /// </summary>
        /// <param name="grappleApiPrincipal">Caller info</param>
        public void SignOut(GrappleApiPrincipal grappleApiPrincipal)
        {
            // OwnerId must parse as an int. Single below throws if no user has that handle.
            int owner = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            using (WelleTecEntities entities = new WelleTecEntities(true))
            {
                User user = entities.Users.Single(u => u.handle == owner);
                if ((user.UserFlags & (0x00800000)) == 0x00)   // From Common.h: RF_USER_FLAG_KEEPTMPWORKDIR
                {
                    if ((user.UserFlags & (0x02)) > 0x00)   // From WelleTec.h: RF_USER_FLAG_SAVEIMAGE
                    {
                        // This user's documents in folder 65534 are removed only when
                        // KEEPTMPWORKDIR is clear and SAVEIMAGE is set.
                        foreach (Document doc in entities.Documents.Where(doc => doc.FolderIndex == 65534 && doc.OwnerID == owner))
                        {
                            entities.Documents.Remove(doc);
                        }

                        entities.SaveChanges();
                    }
                }
            }

            // The sign-out is audited whatever the flags were.
            ServiceHelper.WriteAuditData(grappleApiPrincipal, Audit.AuditActions.LogOut, Audit.AuditType.None, "");
        }

        /// <summary>
        /// "Admin" is the only role produced. Other users get an empty array, never null.
        /// </summary>
        private static string[] GetRoles(User signOnUser)
        {
            var roles = new System.Collections.Generic.List<string>();
            if (signOnUser.IsAdministrator)
                roles.Add("Admin");
            return roles.ToArray();
        }
    }
}
