/*
 * Shared names of probe service arguments; using these constants avoids mistyped string keys.
 */
namespace WelleTec.Tools.Service.ProbeService
{
	/// <summary>
	/// Casing differs between names, for example servicename is all lower case but sqlConnection is
	/// camel case, so copy them exactly.
	/// </summary>
	public static class ProbeServiceArguments
	{
		public const string SqlConnectionArgument = "sqlConnection";
		public const string SqlStatementArgument = "sqlStatement";
		public const string GetSqlStatementPermissionsArgument = "getSqlStatementPermissions";
		public const string ServerAccessRequirementsArgument = "serverAccessRequirements";
		public const string ServiceNameArgument = "servicename";
		public const string DisplayNameArgument = "displayname";
		public const string CheckSqlStatementPermissionsArgument = "checkSqlStatementPermissions";
	}
}
