/*
 * A ProbeResult subtype that also carries the SqlStatementPermissions found by a SQL permissions
 * probe. Its settable property and protected parameterless constructor let serializers round-trip
 * it.
 */
using System;
using WelleTec.Tools.Database;

namespace WelleTec.Tools.Service.ProbeService
{
    [Serializable]
    public class ProbeSqlPermissionsResult : ProbeResult
    {
        private SqlStatementPermissions permissions;

        [CLSCompliant(false)]
        public ProbeSqlPermissionsResult(Type prober, ProbeResultCondition condition, string result, SqlStatementPermissions permissions)
            : base(prober, condition, result)
        {
            this.permissions = permissions;
        }

        protected ProbeSqlPermissionsResult()
        { }

        [CLSCompliant(false)]
        public SqlStatementPermissions Permissions
        {
            get { return this.permissions; }
            set { this.permissions = value; }
        }
    }
}
