/*
 * Adds probe-service options to the inherited argument builder, each under a fixed argument name
 * and some with a value. A SQL connection string is parsed, has its password passed through
 * EncryptPassword for the service's server, and is rebuilt before being stored. Enum options are
 * stored as their ToString text.
 */
using System;
using System.Xml.Serialization;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Validation;

namespace WelleTec.Tools.Service.ProbeService
{
    public class ProbeServiceArgumentsBuilder : ServiceArgumentsBuilder
    {
        public void AddSqlConnection(string sqlConnection)
        {
            // The connection string is rebuilt after EncryptPassword, so the stored argument holds
            // the password in the form that method leaves in the builder.
            CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromSqlConnectionString(sqlConnection);
            builder.EncryptPassword(ProductInfo.Service.Server, null);
            this.AddArgument("sqlConnection", builder.ToSqlConnectionString());
        }

        public void AddSqlStatement(string sqlStatement)
        {
            this.AddArgument("sqlStatement", sqlStatement);
        }

        public void AddGetSqlStatementPermissions()
        {
            // Added as a flag with no value.
            this.AddArgument("getSqlStatementPermissions");
        }

        public void AddServerAccessRequirements(ServerAccessRequirements requirements)
        {
            this.AddArgument("serverAccessRequirements", requirements.ToString());
        }

        public void AddServerAccessRequirements(ServerAccessRequirements requirements, string serverName)
        {
            // Same as the one-argument form, followed by the server name argument.
            this.AddServerAccessRequirements(requirements);
            this.AddWelleTecServerName(serverName);
        }

        public void AddServiceName(string serviceName)
        {
            this.AddArgument("servicename", serviceName);
        }

        public void AddDisplayName(string displayName)
        {
            this.AddArgument("displayname", displayName);
        }

        [CLSCompliant(false)]
        public void AddCheckSqlStatementPermissions(SqlStatementPermissions permissions)
        {
            // The permissions are stored as the enum's ToString text.
            this.AddArgument("checkSqlStatementPermissions", permissions.ToString());
        }
    }
}
