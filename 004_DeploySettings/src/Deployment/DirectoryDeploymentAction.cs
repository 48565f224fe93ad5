/*
 * Copies the top-level files of one product folder from the source host to a target host,
 * overwriting files of the same name. The folder is either a path relative to the product base
 * folder or a ProductInfo logical folder, chosen by the constructor; GetFullPath resolves it
 * separately for each host. DoSourceAction only records the source host, so it must run before
 * DoTargetAction, which reads and copies the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    internal class DirectoryDeploymentAction : DeploymentAction
    {
        private readonly string directoryPath;
        /// <summary>
        /// Set only by the logical-folder constructor; otherwise directoryPath is combined with the
        /// base folder.
        /// </summary>
        private readonly bool isLogicalFolder;
        private readonly ProductInfo.LogicalFolder logiclFolder;

        public DirectoryDeploymentAction(string path)
        {
            directoryPath = path;
        }

        public DirectoryDeploymentAction(ProductInfo.LogicalFolder folder)
        {
            logiclFolder = folder;
            isLogicalFolder = true;
        }

        #region Public Properties

        /// <summary>
        /// File names to skip, compared case-insensitively; null means every file is copied.
        /// </summary>
        public List<string> FileExclusions { get; set; }

        public override string DisplayName
        {
            get { return directoryPath; }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Writing {0}.", DisplayName); }
        }

        #endregion

        #region Public Methods and Operators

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
                                string sourcePath = GetFullPath(SourceHost);
                                string targetPath = GetFullPath(targetHost);
                                // When both hosts resolve to the same folder the copy is skipped,
                                // so files are never copied onto themselves.
                                if (string.Equals(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    return;
                                }
                                // Directory.GetFiles without a pattern lists only files directly
                                // in the folder; subfolders are not copied.
                                foreach (string file in Directory.GetFiles(sourcePath))
                                {
                                    string fileName = Path.GetFileName(file);
                                    if (fileName != null)
                                    {
                                        bool fileExcluded = false;
                                        if (FileExclusions != null)
                                        {
                                            fileExcluded = FileExclusions.Any(fileExclusion => fileName.ToLower() == fileExclusion.ToLower());
                                        }
                                        if (!fileExcluded)
                                        {
                                            // Overwrite is true, so target files of the same name
                                            // are replaced; the target folder must already exist,
                                            // or File.Copy throws.
                                            File.Copy(file, Path.Combine(targetPath, fileName), true);
                                        }
                                    }
                                }
                            });
        }

        #endregion

        #region Methods

        private string GetFullPath(string host)
        {
            if (isLogicalFolder)
            {
                return ProductInfo.GetLogicalFolder(host, logiclFolder);
            }
            return Path.Combine(ProductInfo.GetBaseFolder(host), directoryPath);
        }

        #endregion
    }
}
