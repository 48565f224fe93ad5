namespace WelleTec.Api.Client
{
    using WelleTec.Api.Common;
    using System;
					
    /// <summary>
    /// This exception is thrown when trying to modify an active
    /// connection.
    /// </summary>
    public class ServerOpenException : LorvidexException
    {
        /// <summary>
        /// Fixed message, so every ServerOpenException reads the same.
        /// </summary>
        private const string m_strMessage = "Connection property cannot be modified when the Server Connection is opened. Please close the connection first.";

        private ConnectionInfo m_ci;

        /// <summary>
        /// Constructor of ServerOpenException
        /// </summary>
        /// <param name="ci">The existing ConnectionInfo</param>
        public ServerOpenException(ConnectionInfo ci) : base(m_strMessage) { m_ci = ci; }

        /// <summary>
        /// ConnectionInfo of the server we are connected to.
        /// </summary>
        public ConnectionInfo ConnectionInfo { get { return m_ci; } }
    }

    /// <summary>
    /// This exception is thrown when requested table data is null.
    /// </summary>
    public class TableNullException : LorvidexException
    {
        /// <summary>
        /// Fixed message used by every TableNullException.
        /// </summary>
        private const string m_strMessage = "The requested table is null.";
        /// <summary>
        /// Constructor()
        /// </summary>
        public TableNullException() : base(m_strMessage) { }
    }

    /// <summary>
    /// This exception is thrown when String truncation occurs in the back end.
    /// </summary>
    public class StringTruncationException : LorvidexException
    {
        /// <summary>
        /// Creates a new StringTruncationException
        /// </summary>
        public StringTruncationException() { }
        /// <summary>
        /// Creates a new StringTruncationException
        /// </summary>
        /// <param name="message">a message to be associated with this exception</param>
        public StringTruncationException(string message) : base(message) { }
    }


    public class UserDoesNotExistException : LorvidexException
    {
        /// <summary>
        /// Exception when User does not ecist
        /// </summary>
        public UserDoesNotExistException() : this("User does not exist.") { }
        /// <summary>
        /// Exception when User does not ecist
        /// </summary>
        /// <param name="userID"> UserId of the user</param>
        public UserDoesNotExistException(string userID)
            : base(string.Format("User '{0}' does not exist.", SafeUser(userID))) { }
        /// <summary>
        /// Ensures that the username is not null orempty.
        /// </summary>
        /// <param name="user">Username</param>
        /// <returns>username or <none specified> string</returns>
        public static string SafeUser(string user)
        {
            // Both null and empty are replaced so the quoted name in the message is never blank.
            if (user == null || user == string.Empty)
                user = "<none specified>";
            return user;
        }
    }

    /// <summary>
    /// This exception will be thrown when the UserId an
    /// WelleTec user that is not NT authenticated
    /// </summary>
    public class UserNotAuthenticatedException : LorvidexException
    {
        /// <summary>
        /// Creates a new UserNotAuthenticatedException
        /// </summary>
        public UserNotAuthenticatedException() : base() { }
    }

    /// <summary>
    /// This exception is thrown when the server is in NT Auth
    /// mode, but the account requested is not.
    /// </summary>
    public class UserRequiresNTAuthException : LorvidexException
    {
        /// <summary>
        ///  Creates a new UserRequiresNTAuthException
        /// </summary>
        public UserRequiresNTAuthException() : base() { }
    }

    /// <summary>
    /// This exception is thrown when the user's preference requires NT
    /// integrated authentication, but the server is not NT authenticated.
    /// </summary>
    public class NTAuthNotAvailableException : LorvidexException
    {
        /// <summary>
        /// Creates a new NTAuthNotAvailableException
        /// </summary>
        public NTAuthNotAvailableException() : base() { }
    }
    /// <summary>
    /// This exception will be thrown when in NT auth mode, but the
    /// current user is not NT authenticated.
    /// </summary>
    public class IndentityNotAuthenticatedException : LorvidexException
    {
        /// <summary>
        /// creates a new IndentityNotAuthenticatedException
        /// </summary>
        public IndentityNotAuthenticatedException() : base() { }
    }

    /// <summary>
    /// This exception is thrown when a non-admin user attempts to set
    /// another user's preferences.
    /// </summary>
    public class UserOptionException : LorvidexException
    {
        /// <summary>
        /// variable to store username
        /// </summary>
        public string User;
        /// <summary>
        /// variable to store if delegate is present or not
        /// </summary>
        public bool IsDelegate;
        /// <summary>
        /// creates a new UserOptionException
        /// </summary>
        public UserOptionException() : base() { }
        /// <summary>
        /// creates a new UserOptionException
        /// </summary>
        /// <param name="message">an error message to be associated with this
        /// exception.</param>
        public UserOptionException(string message) : base(message) { }
    }

    /// <summary>
    /// This exception is thrown when a user tries to access private
    /// user data that they don't have access to.
    /// </summary>
    public class PrivacyViolationException : LorvidexException
    {
        /// <summary>
        /// Creates a new PrivacyViolationException
        /// </summary>
        public PrivacyViolationException() : base() { }
        /// <summary>
        /// Creates a new PrivacyViolationException
        /// </summary>
        /// <param name="message">an error message to be associated with
        ///  this exception</param>
        public PrivacyViolationException(string message) : base(message) { }
    }

    /// <summary>
    /// This exception is thrown when a user tries to access admin
    /// functions.
    /// </summary>
    public class AdminRequiredException : LorvidexException
    {
        /// <summary>
        /// Constructor of AdminRequiredException
        /// </summary>
        public AdminRequiredException() : base("The user does not have administrator rights.") { }
        /// <summary>
        /// Constructor of AdminRequiredException
        /// </summary>
        /// <param name="message">an error message to be associated with
        ///  this exception</param>
        public AdminRequiredException(string message) : base(message) { }
    }

    /// <summary>
    /// This exception is thrown when a user is NT authenticated,
    /// but has no WelleTec account.
    /// </summary>
    public class NoWelleTecAccountForNTAccountException : LorvidexException
    {
        /// <summary>
        /// Constructor of Eception
        /// </summary>
        public NoWelleTecAccountForNTAccountException() 
            : this("No WelleTec user account is associated with current NT account.") { }
        /// <summary>
        /// /// Constructor of Eception
        /// </summary>
        /// <param name="strMessage"></param>
        public NoWelleTecAccountForNTAccountException(string strMessage) : base(strMessage) { }
    }
}
