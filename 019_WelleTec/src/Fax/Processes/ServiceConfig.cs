/*
 * Holds a read-only snapshot of one Windows service's name, logon account, start mode, executable
 * path and dependency names, and answers whether a given service is among those dependencies.
 */
namespace Fax.Processes
{
    using System;
    using System.Linq;
    using System.Security.Principal;
    using System.ServiceProcess;

    public struct ServiceConfig
    {
        public readonly string Name;
        public readonly string Account;
        public readonly ServiceStartMode StartMode;
        public readonly string ExePath;
        public readonly string[] Dependencies;

        public ServiceConfig(string name, string account, ServiceStartMode startMode, string exePath, string[] dependencies)
        {
            this.Name = name;
            this.Account = account;
            this.StartMode = startMode;
            this.ExePath = exePath;
            this.Dependencies = dependencies;
        }

        /// <summary>
        /// Compares ordinally and ignoring case, so "rpcss" matches "RpcSs"; an empty Dependencies
        /// array gives false.
        /// </summary>
        public bool IsDependentOn(string serviceName)
        {
            return this.Dependencies.Any(name => name.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
