using System.Data.SqlClient;

using WelleTec.Tools.Database;
using WelleTec.Tools.Validation;
using WelleTec.Tools.Service;

namespace WelleTec.Tools.Service.ProbeService
{
    /// <summary>
    /// Result condition from InstallShield Install action.
    /// </summary>
    public enum ProbeResultCondition
    {
        /// <summary>
        /// Values rise with severity: Success 0, Warning 1, Error 2. A default value is therefore
        /// Success, and the worse of two results is the larger number. Reordering the members would
        /// change both.
        /// </summary>
        Success,
        Warning,
        Error,
    }

    /// <summary>
    /// Collection of programmatic WelleTec Probe relative 
    /// service program arguments.
    /// </summary>
    public static class ProbeServiceArguments
    {
        /// <summary>
        /// Specify SQL connection string.
        /// </summary>
        public const string SqlConnectionArgument = "sqlConnection";
        /// <summary>
        /// Specify SQL statement to execute.
        /// </summary>
        public const string SqlStatementArgument = "sqlStatement";
        /// <summary>
        /// Get the SQL permissions for a specified SQL command.
        /// </summary>
        public const string GetSqlStatementPermissionsArgument = "getSqlStatementPermissions";
        /// <summary>
        /// Get the server access requirements for this service.
        /// </summary>
        public const string ServerAccessRequirementsArgument = "serverAccessRequirements";
        /// <summary>
        /// Specify specific service to consider.
        /// </summary>
        public const string ServiceNameArgument = "servicename";
        /// <summary>
        /// Specify new display name for probing.
        /// </summary>
        public const string DisplayNameArgument = "displayname";
        /// <summary>
        /// Check that current user SQL permissions permit the 
        /// currenlty detected feature (use in combination with
        /// /getSqlStatementPermissions).
        /// </summary>
        public const string CheckSqlStatementPermissionsArgument = "checkSqlStatementPermissions";
    }
}
