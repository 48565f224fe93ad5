/*
 * Copies a single file from the source host to a target host, overwriting the target copy. A
 * relative path is resolved under each host's product base folder. A path containing a colon is
 * treated as absolute and reached through the host's administrative drive share. DoSourceAction
 * only records the source host, which DoTargetAction needs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    public class FileDeploymentAction : DeploymentAction
    {
        private readonly string relativePath;

        public FileDeploymentAction(string relativePath)
        {
            this.relativePath = relativePath;
        }

        public override string DisplayName
        {
            get { return relativePath; }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Writing {0}.", DisplayName); }
        }

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
            {
                SourceHost = sourceHost;
                GoSlowly();
            });
        }

        protected string SourceHost { get; private set; }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
            {
                string sourcePath, targetPath;
                if (relativePath.Contains(":"))
                {
                    sourcePath = GetUncPath(SourceHost);
                    targetPath = GetUncPath(targetHost);
                }
                else
                {
                    sourcePath = GetFullPath(SourceHost);
                    targetPath = GetFullPath(targetHost);
                }

                // When the source and target host names match, ignoring case, nothing is copied.
                if (SourceHost.ToLower() == targetHost.ToLower())
                {
                    return;
                }
                
                File.Copy(sourcePath, targetPath, true);
                GoSlowly();
            });
        }

        private string GetFullPath(string host)
        {
            return Path.Combine(ProductInfo.GetBaseFolder(host), relativePath);
        }
        private string GetUncPath(string host)
        {
            var output = Environment.ExpandEnvironmentVariables(relativePath);
            var pathRoot = Path.GetPathRoot(relativePath);
            if (pathRoot != null && pathRoot.Length > 1)
            {
                // For example, C:\Windows\System32\drivers\etc\services on host srv1 becomes
                // \\srv1\C$\Windows\System32\drivers\etc\services; Substring(2) drops the drive
                // letter and colon.
                output = @"\\" + host + @"\" + pathRoot[0] + @"$" + output.Substring(2);
            }
            return output;
        }
    }
}
