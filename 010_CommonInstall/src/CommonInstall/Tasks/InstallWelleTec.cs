/*
 * Drives the install, repair, modify, upgrade and removal of the product suite MSI as one wizard
 * task, with nested helper tasks queued around it. Pages shows an install folder page and writes
 * the chosen folder into Manager.Settings. OnEvaluate then validates that folder and fills the
 * PreTasks and PostTasks lists from the settings: COM unregistration and cleanup for a removal,
 * old-version uninstall and file restore for an upgrade, and COM registration whenever any feature
 * is selected. RunWelleTecMsi finds the installed product by upgrade code and picks one MSI
 * action. The backup and restore helpers share WelleTecBU.xml, read from the process current
 * directory, and the Backup subfolder of the install folder.
 */
namespace CommonInstall.Tasks {
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.UI.Wizard;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.Serialization;
    /// <summary>
    /// This task is configured by the UI to perform a WelleTec Install operation.
    /// </summary>
    public class InstallWelleTec : MsiInstallTask
    {
        #region constructor/properties
        /// <summary>
        /// Created on the first call to Pages and reused after that, so going Back and then forward
        /// shows the same page instance with its earlier selection.
        /// </summary>
        private CommonInstall.Pages.InstallFolderPage folderPagePage;

        /// <summary>
        /// Product codes held as parsed Guid values for Windows Installer queries.
        /// </summary>
        static readonly Guid fullProductCode9 = new Guid("{10EC28ED-CF34-4484-BE46-20D4E5631FE0}");
        static readonly Guid clientProductCode9 = new Guid("{E60146B0-C083-47BE-BD6B-EFA57AC8D9B1}");
        static readonly Guid fullProductCode10 = new Guid("{9CC0A239-AB96-455f-BC24-2EEB890743B3}");
        static readonly Guid clientProductCode10 = new Guid("{20163E52-9226-4853-A4E5-976319A51412}");
        static readonly Guid clientPrintProcessorX64 = new Guid("{51F84428-3F62-42A3-BFF6-C0100CBE7712}");
        static readonly Guid clientPrintProcessorX64106 = new Guid("{3E5E538D-D4B8-4553-860A-B09419F648BF}");
        static readonly Guid fullProductCode105 = new Guid("{89B41650-1526-45E7-9A7C-F718501F5B57}");
        static readonly Guid clientProductCode105 = new Guid("{F41CD3A2-892D-4432-9941-3E483E43E7B2}");
        static readonly Guid fullProductCode106 = new Guid("{738B9D8E-0BBB-447E-9921-2FF1A1AC443F}");
        static readonly Guid clientProductCode106 = new Guid("{C9CE2055-FD42-403F-B478-2E633BE1C9A6}");
        /// <summary>
        /// MsiUninstallOldVersion passes this code straight to RemoveProductIfPresent, which
        /// removes the product only if Windows Installer reports it as installed.
        /// </summary>
        static readonly Guid fullProductCode106Fp1 = new Guid("{EA27E1CB-CFC4-4FED-9C8E-A8924958E9D5}");

        /// <summary>
        /// Feature names filled through MsiFeaturesToInstall and MsiFeaturesToRemove. An empty
        /// install list means OnEvaluate queues no COM registration, and a fresh install or upgrade
        /// throws. Both lists go to ConfigureProductFeatures in modify mode.
        /// </summary>
        readonly List<string> msiFeatureNamesToInstall = new List<string>();
        readonly List<string> msiFeatureNamesToRemove = new List<string>();
        /// <summary>
        /// Static, so the nested task classes use the same localizer as the enclosing class without
        /// holding a reference to it.
        /// </summary>
        static readonly Localizer loc = new Localizer();
        
        /// <summary>
        /// Initializes a new instance of InstallTask class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
        public InstallWelleTec()
        {
            // Name is set on each instance from the localized resources. It is shown as the task
            // title and is not used as an MSI product description by this class.
            this.Name = loc.Get("Name", "Install WelleTec Files");
            this.Description = loc.Get("Description", "Adds, removes or repairs the necessary WelleTec files.");
        }

        /// <summary>
        /// Gets the list of MSI features to be installed.
        /// </summary>
        /// <value>Returns the list of MSI features to be installed.</value>
        public List<string> MsiFeaturesToInstall
        {
            // Returns the live list, not a copy, so callers select features by adding to it
            // directly.
            get { return this.msiFeatureNamesToInstall; }
        }

        /// <summary>
        /// Gets the list of MSI features to be removed.
        /// </summary>
        /// <value>The list of MSI features to be removed.</value>
        public List<string> MsiFeaturesToRemove
        {
            get { return this.msiFeatureNamesToRemove; }
        }
        #endregion

        /// <summary>
        /// Called at the start of evaluate, to tell whether this task needs the user's input.
        /// </summary>
        /// <returns>True to show the install folder page, False to evaluate without input.</returns>
        protected override bool OnPreflight()
        {
            // Asks for the install folder only on a fresh install: no feature has reached the
            // Advertised state and the run is not an upgrade, which keeps the existing folder.
            return ((int)Manager.Features.GetHighestFeatureState() < (int)MsiProductState.Advertised &&
                !Manager.Settings.IsUpgrade);
        }

        /// <summary>
        /// Called during Evaluate to configure the installation before it runs.
        /// </summary>
        /// <returns>Returns the enum for evaluation.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            // Both lists are cleared first so that evaluating again, for example after the user
            // goes Back, does not queue a helper task twice.
            PreTasks.Clear();
            PostTasks.Clear();

            // Logged before and after validation, so when ValidateInstallFolder throws, only the
            // VALIDATE line appears in the log.
            Manager.Log.Info("VALIDATE " + Manager.Settings.InstallFolder);
            // Validate the destination install folder.
            FileConfig.ValidateInstallFolder(Manager.Settings.InstallFolder, Manager.Settings.IsClientOnlyMsi);
            Manager.Log.Info("VALIDATED " + Manager.Settings.InstallFolder);

            // A removal queues only the unregister and cleanup tasks. The feature lists are not
            // consulted in this branch.
            if (Manager.Settings.IsRemoval)
            {
                // Each helper task is fetched through SharedTasks.Get with its type. The nested
                // classes below are those types.
                this.PreTasks.Add(SharedTasks.Get<UnregisterCom>());
                this.PostTasks.Add(SharedTasks.Get<RemovalTask>());
            }
            else
            {
                // An upgrade queues its uninstall and restore pair whatever the feature selection
                // is. UninstallOldVersion also backs files up before it uninstalls.
                if (Manager.Settings.IsUpgrade)
                {
                    PreTasks.Add(SharedTasks.Get<UninstallOldVersion>());
                    PostTasks.Add(SharedTasks.Get<RestoreOldFiles>());
                }

                // COM registration is queued only when something is being installed. A modify that
                // only removes features skips it.
                if (msiFeatureNamesToInstall.Count > 0)
                {
                    this.PostTasks.Add(SharedTasks.Get<RegisterCom>());
                }
            }

            // Update how long we expect the tasks to take.
            this.ExpectedRunDuration = TimeSpan.FromMinutes(2.0);

            // Every path that does not throw returns Run, so this task is never skipped at
            // evaluation.
            return TaskWizard.TaskVerdict.Run;
        }

        /// <summary>
        /// Called to perform installation of the MSI file once the transforms and properties are
        /// fully configured.
        /// </summary>
        /// <param name="msi">The MSI installation class.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="feedback">The feedback.</param>
        protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
        {
            // All MSI work happens in RunWelleTecMsi. The base class supplies the configured
            // MsiHelper and the starting property string.
            RunWelleTecMsi(msi, properties, feedback);
        }

        /// <summary>
        /// Installs, Removes, Repairs, or Upgrades the WelleTec MSI.
        /// </summary>
        /// <param name="msi">The MSI installation class.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="feedback">The feedback.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
        private void RunWelleTecMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
        {
            // The same localized description labels every feedback message and is passed to each
            // MsiHelper call below.
            string productDescription = loc.Get("NameProductSuiteInstaller", "WelleTec Product Suite");

            // Add installation location property.
            properties += MsiHelper.EasyProperty("INSTALLLOCATION", Manager.Settings.InstallFolder);
            // Each EasyProperty result is appended to the property string. RUNBYWELLETECSETUP=1
            // goes to every action chosen below, and INSTALLLOCATION goes to all of them except
            // repair, which does not take the string.
            properties += MsiHelper.EasyProperty("AUTOGENERATEPORTNUMBER", Manager.Settings.RicAutoGeneratePort);
            properties += MsiHelper.EasyProperty("TCP_PORT_NUMBER", Manager.Settings.RicTcpPort);
            properties += MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);

            // One fixed log file name in the specialized temp path, so every run writes to the
            // same file.
            string installLogFile = Path.Combine(WelleTec.Tools.IO.Directory.GetSpecializedTempPath(), "WelleTec_Product_Suite.log");
            // The Debug setting picks verbose logging. Otherwise the standard mode is used.
            var logMode = Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode;
            msi.SetLogging(logMode, installLogFile, MsiWrapper.LogAttributes.None);

            Guid[] installedProducts;
            // A client-only MSI looks only under the client upgrade code. The full product looks
            // under the Feature Pack 1 code first and the base code second.
            if (Manager.Settings.IsClientOnlyMsi)
            {
                installedProducts = msi.EnumRelatedProducts(productDescription, WelleTec.Tools.Configuration.ProductInfo.ClientProductUpgradeCode);
            }
            else
            {
                // first try 10.6 Feature Pack 1
                installedProducts = msi.EnumRelatedProducts(productDescription, WelleTec.Tools.Configuration.ProductInfo.FullProduct10Fp1UpgradeCode);
                // The base upgrade code is queried only when nothing is found under the Feature
                // Pack 1 code, so a machine with both sees only the Feature Pack 1 products.
                if (installedProducts.Length == 0)
                {
                    installedProducts = msi.EnumRelatedProducts(productDescription, WelleTec.Tools.Configuration.ProductInfo.FullProductUpgradeCode);
                }
            }

            // IMPORTANT: For some use cases, installedProducts could have
            // more than one item.
            // In that case, the code only acts on the first installed
            // Product Code that it finds, and does not continue to the others.

            MsiProductState highestState = MsiProductState.NotInstalled;
            // With no related product found, highestState stays NotInstalled. That sends a
            // non-removal, non-repair run to the fresh install branch.
            if (installedProducts.Length > 0)
            {
                highestState = msi.QueryProductState(installedProducts[0]);
            }

            // Removal and repair do nothing at all when no related product is installed. No
            // message is set and no exception is thrown.
            if (Manager.Settings.IsRemoval)
            {
                if (highestState != MsiProductState.NotInstalled)
                {
                    feedback.Message = string.Format(CultureInfo.CurrentCulture,
                        loc.Get("RemovingProduct", "Removing {0}"),
                            productDescription);

                    if (installedProducts.Length > 0)
                    {
                        msi.RemoveProduct(productDescription, installedProducts[0], properties);
                    }
                }
            }
            else if (Manager.Settings.IsRepair)
            {
                // A repair reinstalls only through the found product code. FileMissing and
                // Shortcut restrict the reinstall to files that are missing and to shortcuts, so
                // existing files are not overwritten.
                if (highestState != MsiProductState.NotInstalled)
                {
                    feedback.Message = string.Format(CultureInfo.CurrentCulture,
                        loc.Get("RepairingProduct", "Repairing {0}"),
                            productDescription);

                    if (installedProducts.Length > 0)
                    {
                        msi.ReinstallProduct(productDescription, installedProducts[0], 
                            MsiWrapper.ReinstallMode.FileMissing | MsiWrapper.ReinstallMode.Shortcut);
                    }
                }
            }
            else if (highestState == MsiProductState.NotInstalled || Manager.Settings.IsUpgrade)
            {
                // We either need to Install WelleTec fresh, or Upgrade.
                feedback.Message = Manager.Settings.IsUpgrade ?
                    string.Format(CultureInfo.CurrentCulture,
                        loc.Get("UpgradingProduct", "Upgrading {0}"),
                            productDescription) :
                    string.Format(CultureInfo.CurrentCulture,
                        loc.Get("InstallingProduct", "Installing {0}"),
                            productDescription);

                // Reached for a fresh install, or for an upgrade even when the product is
                // installed. An empty feature list throws here, before any property is added or
                // the MSI is run.
                if (MsiFeaturesToInstall.Count == 0)
                {
                    throw new Exception(string.Format(CultureInfo.CurrentCulture,
                        "Cannot install {0} when no features have been selected.",
                            productDescription));
                }

                // ADDLOCAL comes from the selected features. INSTALLDIR repeats the folder already
                // given as INSTALLLOCATION. The install runs from Settings.MsiFile, not through
                // the found product code.
                properties += MsiHelper.EasyAddLocalProperty(MsiFeaturesToInstall);
                properties += MsiHelper.EasyProperty("INSTALLDIR", Manager.Settings.InstallFolder);
                Manager.Log.Info("INSTALLDIR " + Manager.Settings.InstallFolder);
                msi.InstallProduct(productDescription, Manager.Settings.MsiFile, properties);
            }
            else
            {
                // Modify mode.
                feedback.Message = string.Format(CultureInfo.CurrentCulture,
                        loc.Get("ModifyingProduct", "Modifying {0}"),
                            productDescription);

                // Modify mode is reached only when the product is installed and the run is not an
                // upgrade. Features are added and removed on the first found product code in one
                // call.
                if (installedProducts.Length > 0)
                    msi.ConfigureProductFeatures(productDescription, installedProducts[0], 
                        msiFeatureNamesToInstall, msiFeatureNamesToRemove, properties);
            }
        }
        
        /// <summary>
        /// Returns a collection of the Page instances that need to be displayed.
        /// </summary>
        /// <param name="sequence">The wizard sequence.</param>
        /// <returns>The pages to display.</returns>
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // The page is built once, seeded with the current InstallFolder setting.
            if (folderPagePage == null)
            {
                folderPagePage = new CommonInstall.Pages.InstallFolderPage(Manager, Manager.Settings.InstallFolder);
            }
            // Execution resumes here only after the wizard has shown the yielded page and recorded
            // its result.
            yield return folderPagePage;

            //If user selected 'Back', don't do anything custom here
            if (sequence.MostRecentResult == WizardResult.Back)
            {
                // On Back the selection is not written, so Settings.InstallFolder keeps its
                // earlier value. Otherwise the selected folder is stored unchecked, and OnEvaluate
                // validates it.
                yield break;
            }

            // If folder not able to be validated during OnEvaluate, will throw exception at that point
            Manager.Settings.InstallFolder = folderPagePage.SelectedFolder;
        }

        /// <summary>
        /// Copies the files named in WelleTecBU.xml, and the AdminUtils\Reports files, from the
        /// install folder into a backup subfolder. Any failure is only logged as a warning, so the
        /// install goes on without a backup.
        /// </summary>
        private static void BackupOldFiles(TaskWizard.ITaskFeedback feedback, CommonInstallManager manager, string buFolder)
        {
            feedback.Message = string.Format(loc.Get("BackupOldFiles", "Backing up configuration."));

            try
            {
                // buFolder is relative, so the backup lives inside the install folder, for example
                // InstallFolder\Backup.
                string backup = Path.Combine(manager.Settings.InstallFolder, buFolder);
                DateTime dt = DateTime.Now;
                // The custom format gives month without a leading zero, then two-digit day,
                // four-digit year, 12-hour hour, minutes and seconds, joined by underscores.
                string presentTimeFileName = dt.ToString("M_dd_yyyy_hh_mm_ss");
                if (Directory.Exists(backup))
                {
                    // An earlier backup is renamed aside with the timestamp so the new one starts
                    // empty. If that timestamped folder already exists, Move throws and the outer
                    // catch ends the whole backup with a warning.
                    Directory.Move(backup, backup + "_" + presentTimeFileName);
                }
                //Create Backup Folder
                Directory.CreateDirectory(backup);

                //get list of files to backup - WelleTecBU.xml
                if (!File.Exists("WelleTecBU.xml"))
                {
                    // Returning here leaves an empty backup folder and also skips the reports copy
                    // below.
                    manager.Log.Info(string.Format("There is no list of files to backup."));
                    return;
                }
                // WelleTecBU.xml is resolved against the process current directory, not the
                // install folder.
                FileInfo fBUlist = new FileInfo("WelleTecBU.xml");

                // XmlSerializer expects the list root element ArrayOfWelleTecBackupFiles. Each
                // child element's fields are matched by their field names, such as BUfilename.
                XmlSerializer deserializer = new XmlSerializer(typeof(List<WelleTecBackupFiles>));
                TextReader textReader = new StreamReader(fBUlist.FullName);
                List<WelleTecBackupFiles> BUfilelist = (List<WelleTecBackupFiles>)deserializer.Deserialize(textReader);
                textReader.Close();

                foreach (WelleTecBackupFiles BUfile in BUfilelist)
                {
                    // BUfilename is relative to the install folder and may contain subfolders.
                    // Entries whose file does not exist are skipped without a log line.
                    FileInfo f = new FileInfo(Path.Combine(manager.Settings.InstallFolder, BUfile.BUfilename));
                    if (f.Exists)
                    {
                        try
                        {
                            string fileBU = Path.Combine(backup, BUfile.BUfilename);
                            if (string.IsNullOrEmpty(fileBU)) continue;

                            // Creating the parent directory keeps the relative layout, so a name
                            // like Config\a.xml lands in Backup\Config\a.xml.
                            string dir = Path.GetDirectoryName(fileBU);
                            if (string.IsNullOrEmpty(dir)) continue;
                            
                            Directory.CreateDirectory(dir);
                            // The third argument allows overwriting a file already in the backup
                            // folder.
                            File.Copy(f.FullName, fileBU, true);
                            manager.Log.Info(string.Format("Backed up '{0}' ", f.FullName));
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged and the loop goes on to the next
                            // entry.
                            manager.Log.Error(string.Format("Error backing up '{0}' {1}. Skipping. ", f.FullName, ex.Message));
                        }
                    }
                }
                //copy report files to backupfolder
                string pathReports = Path.Combine(manager.Settings.InstallFolder, @"AdminUtils\Reports");
                // The AdminUtils\Reports target is created even when the source reports folder
                // does not exist.
                string backupReports = Path.Combine(backup, "AdminUtils");
                Directory.CreateDirectory(backupReports);
                backupReports = Path.Combine(backupReports, "Reports");
                Directory.CreateDirectory(backupReports);
                try
                {
                    if (Directory.Exists(pathReports))
                    {
                        // GetFiles lists only the top level of the reports folder, so its
                        // subfolders are not backed up.
                        string[] sourceFiles = Directory.GetFiles(pathReports);
                        foreach (string sourceFile in sourceFiles)
                        {
                            string reportFile = Path.GetFileName(sourceFile);
                            if (string.IsNullOrEmpty(reportFile)) continue;

                            manager.Log.Info(string.Format("Copying {0} to {1}", sourceFile, Path.Combine(backupReports, reportFile)));
                            File.Copy(sourceFile, Path.Combine(backupReports, reportFile), true);
                            manager.Log.Info("Saved reports to: " + backupReports);
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // A reports failure stops only the remaining report copies. Files from the
                    // list above stay backed up.
                    string ex2str = ex2.Message;
                    manager.Log.Error(string.Format("Could not save report from '{0}' to '{1}'. {2}", pathReports, backupReports, ex2str));
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad XML list or a failed move or create, is logged
                // as an error and then as a localized warning. The exception is not rethrown, so
                // the upgrade continues without a complete backup.
                manager.Log.Error(string.Format("Could not backup files "));
                string s = loc.Get("CantBackpOldFiles", "Problem occurred while backing up previous WelleTec files: {0}");
                s = string.Format(s, ex.Message);
                manager.Log.Warning(s);
            }
        }

        #region WelleTecBackupFiles
        /// <summary>
        /// One entry of WelleTecBU.xml. The XmlSerializer used here reads the public fields by
        /// their own names; the ISerializable members with the keys filename, appendfilename and
        /// restorefile apply only to runtime serializers that use ISerializable.
        /// </summary>
        [Serializable]
		public class WelleTecBackupFiles : ISerializable{
			/// <summary>
			/// Path relative to the install folder. It is used for both the backup copy and the
			/// restore target.
			/// </summary>
			public string BUfilename;
            /// <summary>
            /// Used only when the action is APPEND: a path, relative to the install folder, whose
            /// content is merged into the restored file.
            /// </summary>
            public string BUappendfilename;
            /// <summary>
            /// Chooses what RestoreFiles does with the backed-up copy. XmlSerializer reads it from
            /// the enum member name as text.
            /// </summary>
            public BUAction BUrestorfile;
            /// <summary>
            /// NONE leaves the file alone on restore. RESTORE copies the backup back over the
            /// installed file. APPEND copies it back and then merges in the file named by
            /// BUappendfilename.
            /// </summary>
            public enum BUAction
            {
                NONE,
                RESTORE,
                APPEND
            };

            /// <summary>
            /// The public parameterless constructor is required by XmlSerializer to create each
            /// entry.
            /// </summary>
            public WelleTecBackupFiles()
            {
            }

            /// <summary>
            /// Called only by ISerializable-based serializers. It reads the three values under the
            /// keys GetObjectData writes.
            /// </summary>
            public WelleTecBackupFiles(SerializationInfo info, StreamingContext ctxt)
            {
                this.BUfilename = (string)info.GetValue("filename", typeof(string));
                this.BUappendfilename = (string)info.GetValue("appendfilename", typeof(string));
                this.BUrestorfile = (BUAction)info.GetValue("restorefile", typeof(BUAction));
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("filename", this.BUfilename);
                info.AddValue("appendfilename", this.BUappendfilename);
                info.AddValue("restorefile", this.BUrestorfile);
            }
        };
        #endregion

        #region RegisterCom
        /// <summary>
        /// RegisterCom Task
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is intended to be used in a Single Threaded Apartment environment")]
        class RegisterCom : CommonInstallTask
        {
            /// <summary>
            /// A five-second estimate, used only for progress timing.
            /// </summary>
            public RegisterCom()
            {
                this.ExpectedRunDuration = TimeSpan.FromSeconds(5.0);
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                // The base OnRun is called before the work starts.
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageRegisterCOM", "Registering COM files");

                // Registers the COM files under the install folder. OnEvaluate queues this only
                // when features are being installed.
                ComRegistrar.RegisterAllComFiles(this.Manager.Settings.InstallFolder, Manager.Log);
            }
        }
        #endregion

        #region RemovalTask
        /// <summary>
        /// RemovalTask Task.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is intended to be used in a Single Threaded Apartment environment")]
        class RemovalTask : CommonInstallTask
        {
            public RemovalTask()
            {
                // A five-second estimate, used only for progress timing.
                this.ExpectedRunDuration = TimeSpan.FromSeconds(5.0);
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageRemoval", "Performing cleanup tasks");

                // Deletes the Install\Settings subkey under HKLM\Software\WelleTec; failures go
                // into NonCriticalErrors and do not stop removal.
                Uninstall.DeleteRegistryKey(Path.Combine(@"\HKLM\Software\WelleTec", @"Install\Settings"), this.Manager.NonCriticalErrors, Manager.Log);

                // Windows cannot delete a folder that is a process's current directory. Moving to
                // the system directory keeps the working directory from blocking Cleanup if it was
                // inside the install folder.
                Environment.CurrentDirectory = Environment.SystemDirectory;

                // RemoveDataToo is passed through to Cleanup. Its errors are collected in
                // NonCriticalErrors instead of stopping the removal.
                Uninstall.Cleanup(this.Manager.Settings.RemoveDataToo, this.Manager.Settings.InstallFolder, this.Manager.NonCriticalErrors, Manager.Log);
            }
        }
        #endregion

        #region UninstallOldVersion
        /// <summary>
        /// Upgrade pre-task that backs up configuration, removes a driver, and then removes every
        /// older related MSI product. Unlike the other nested tasks it is public and derives from
        /// MsiInstallTask, so it receives an MsiHelper.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is intended to be used in a Single Threaded Apartment environment")]
        public class UninstallOldVersion : MsiInstallTask
        {
            protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                // The backup must run first, while the old files still exist. The uninstall that
                // follows deletes them.
                BackupOldFiles(feedback, Manager, "Backup");
                UninstallWelleTecMsi(msi, properties, feedback);
            }

            /// <summary>
            /// Upgrade from the old way of installing RF via setup - remove the MSI installed applications
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            private void UninstallWelleTecMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                // Does nothing unless this is an upgrade, so the backup above still runs even when
                // this returns.
                if (!Manager.Settings.IsUpgrade)
                    return;

                feedback.Message = loc.Get("ProgressMessageCopyOEMLicenseFile", "Uninstall boston driver(boston.sys)");

                // Path to the driver installer inside the install folder, under
                // DocTransport\...\pnp.
                string install = Path.Combine(Manager.Settings.InstallFolder, 
                                string.Format("DocTransport\\Brooktrout\\pnp\\{0}", "Install.exe"));
                
                if (File.Exists(install))
                {
                    Manager.Log.Info(string.Format("About to call 'Brooktrout\\pnp\\Install.exe -r'"));
                    // A wait time of 0 means an effectively unlimited wait. The exit code is only
                    // logged, and a missing installer is only logged as a warning.
                    int ret = SpawnCantataProcess(install, "-r", Path.GetDirectoryName(install), 0);
                    Manager.Log.Info(string.Format("Brooktrout uninstall driver returned with exit code {0}.", ret));
                }
                else
                {
                    Manager.Log.Warning(string.Format("Brooktrout installer '{0}' not found.", install));
                }
                
                // The MSI removal runs whatever the driver installer returned.
                MsiUninstallOldVersion(msi, properties, feedback);
            }

            private static int SpawnCantataProcess(string exe, string args, string workingdirectory, int waitTime)
            {
                // Any value of zero or less becomes int.MaxValue milliseconds, about 24.8 days.
                if (waitTime <= 0) waitTime = int.MaxValue; //instead of trying to mess with UInt32MaxValue, just use max regular int.

                try
                {
                    System.Diagnostics.Process proc = new Process();
                    proc.StartInfo.FileName = exe;
                    proc.StartInfo.Arguments = args;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = false;
                    if (!string.IsNullOrEmpty(workingdirectory))
                        proc.StartInfo.WorkingDirectory = workingdirectory;
                    proc.Start();
                    // If the wait times out, the process has not exited, so reading ExitCode
                    // throws. That is wrapped like any other failure.
                    proc.WaitForExit(waitTime);
                    return proc.ExitCode;
                }
                catch (Exception ex)
                {
                    // Every failure, including a missing executable, surfaces as ProcessException
                    // carrying the executable and its arguments.
                    throw new ProcessException("Failed to execute process: " + ex.Message, exe, args);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            private void MsiUninstallOldVersion(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                string productDescription = loc.Get("NameProductSuiteInstaller", "WelleTec Product Suite");

                feedback.Message = string.Format(CultureInfo.CurrentCulture,
                        loc.Get("UninstallingProduct", "Uninstalling {0} [{1}]"), productDescription, Manager.Settings.ExistingVersion);

                // RUNBYWELLETECSETUP=1 is added here and passes through to every
                // RemoveProductIfPresent call below.
                properties += MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);

                // Check for Client-only product codes.
                Guid[] clientAllProducts = msi.EnumRelatedProducts(productDescription, ProductInfo.ClientProductUpgradeCode);
                // Every client product found is removed. Each one is checked for state first, so
                // codes that are enumerated but not installed are skipped.
                if (clientAllProducts.Length != 0)
                {
                    // Duplicates can occur if Uninstaller broke after removing previous feature(s), but
                    // before setting new reg flag for ProductInstalled to false.
                    foreach (Guid productCode in clientAllProducts)
                    {
                        RemoveProductIfPresent(feedback, msi, "WelleTec Product Suite - Client", productCode, properties);
                    }
                }

                // Check for hardware product codes.
                Guid[] hwProducts = msi.EnumRelatedProducts(productDescription, ProductInfo.HardwareUpgradeCode);
                // Hardware products are removed the same way, each after a state check.
                if (hwProducts.Length != 0)
                {
                    // Duplicates can occur if Uninstaller broke after removing previous feature(s), but
                    // before setting new reg flag for ProductInstalled to false.
                    foreach (Guid productCode in hwProducts)
                    {
                        RemoveProductIfPresent(feedback, msi, "WelleTec DocTransport Updater", productCode, properties);
                    }
                }

                // The running process is stopped after the client and hardware removals and before
                // the full suite products are removed.
                StopDocTransportOem(Manager.Log);

                // Feature Pack 1 is removed by its fixed product code before the codes found under
                // the full product upgrade code.
                RemoveProductIfPresent(feedback, msi, "WelleTec Product Suite 10.6FP1", fullProductCode106Fp1, properties);

                Guid[] fullAllProducts = msi.EnumRelatedProducts(productDescription, ProductInfo.FullProductUpgradeCode);
                if (fullAllProducts.Length != 0)
                {
                    // Duplicates can occur if Uninstaller broke after removing previous feature(s), but
                    // before setting new reg flag for ProductInstalled to false.
                    foreach (Guid productCode in fullAllProducts)
                    {
                        RemoveProductIfPresent(feedback, msi, "WelleTec Product Suite", productCode, properties);
                    }
                }

                // SystemX86 is SysWOW64 on 64-bit Windows and System32 on 32-bit Windows. The five
                // files are deleted from there after the MSI removals.
                string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "bostdlld.dll");
                string filename2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "bostsrv.dll");
                string filename3 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "bostsrv.exe");
                string filename4 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "brkth323.dll");
                string filename5 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "brktsip.dll");

                // File.Delete does not throw for a missing file. The first failure, for example on
                // a locked file, skips the remaining deletes, and the empty catch hides it.
                try
                {
                    File.Delete(filename);
                    File.Delete(filename2);
                    File.Delete(filename3);
                    File.Delete(filename4);
                    File.Delete(filename5);
                }
                catch (Exception)
                { }

                // Check for Print Processor x64
                {
                    // Only the first print processor product found is removed, and it goes through
                    // the state check.
                    Guid[] productCode = msi.EnumRelatedProducts(productDescription, ProductInfo.PrintProcessorx64UpgradeCode);
                    if (productCode.Length != 0)
                    {
                        RemoveProductIfPresent(feedback, msi, "WelleTec Print Processor x64", productCode[0], properties);
                    }

                    // This lookup and removal use the task Name as the product description, and
                    // they skip the state check and the caller's properties; only the
                    // RUNBYWELLETECSETUP flag is passed.
                    productCode = msi.EnumRelatedProducts(Name, ProductInfo.AdminUtilsUpgradeCode);
                    if (productCode.Length != 0)
                    {
                        msi.RemoveProduct(Name, productCode[0], MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1));
                    }
                }
            } //MsiUninstallOldVersion

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            private void RemoveProductIfPresent(
                TaskWizard.ITaskFeedback feedback, 
                MsiHelper msi,
                string productDescription,
                Guid productCode,
                string properties)
            {
                // Logs at verbose level before asking Windows Installer for the state.
                Manager.Log.Verbose(string.Format(CultureInfo.CurrentCulture,
                    "Querying product state for {0} (Product Code={1})", productDescription, productCode));

                MsiProductState highestState = msi.QueryProductState(productCode);
                // Products that are not installed are skipped quietly. This also covers duplicate
                // codes that an earlier call already removed.
                if (highestState == MsiProductState.NotInstalled)
                {
                    return;
                }

                feedback.Message = string.Format(CultureInfo.CurrentCulture,
                        loc.Get("UninstallingSpecificProduct", "Uninstalling {0}"), productDescription);

                // Removal passes the caller's property string unchanged.
                msi.RemoveProduct(productDescription, productCode, properties);
            }

            /// <summary>
            /// Closes DocTransportOEM if it is found.
            /// </summary>
            /// <param name="trace">The trace object to use for logging.</param>
            private static void StopDocTransportOem(EzTrace trace)
            {
                // GetProcessesByName takes the name without .exe and finds processes of the
                // current user and of other sessions alike.
                Process[] ps = Process.GetProcessesByName("DocTransportOEM");
                int processCount = ps.Length;
                trace.Info(string.Format(CultureInfo.CurrentCulture,
                    "StopDocTransportOEM found {0} Processes", processCount));

                try
                {
                    if (processCount <= 0)
                        return;

                    for (int i = 0; i < processCount; i++)
                    {
                        trace.Info(string.Format(CultureInfo.CurrentCulture,
                            "StopDocTransportOEM killing {0}", ps[i].ProcessName));
                        // Each kill is followed by a two-second pause. An exception on one process
                        // stops the loop, so the processes after it are left running. The error is
                        // only logged.
                        ps[i].Kill();
                        System.Threading.Thread.Sleep(2000);
                    }
                }
                catch (Exception ex)
                {
                    trace.Error(string.Format(CultureInfo.CurrentCulture,
                        "StopDocTransportOEM error killing DocTransport {0}", ex.Message));
                }
            }
        }
        #endregion

        #region RestoreOldFiles
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is intended to be used in a Single Threaded Apartment environment")]
        class RestoreOldFiles : CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                // The base OnRun is called before the restore starts.
                base.OnRun(feedback);
                RestoreFiles(feedback);
            }

            private void RestoreFiles(TaskWizard.ITaskFeedback feedback)
            {
                feedback.Message = string.Format(loc.Get("RestoreFiles", "Restoring configuration."));

                // Backs up the newly installed files into BackupNewFiles before the old copies
                // overwrite them. It uses the same timestamped rename as the first backup.
                BackupOldFiles(feedback, Manager, "BackupNewFiles");
                try
                {
                    // The source is the Backup folder that UninstallOldVersion filled before the
                    // old version was removed.
                    string backup = Path.Combine(Manager.Settings.InstallFolder, "Backup");

                    //Restore old whitelist, etc
                    if (!File.Exists("WelleTecBU.xml"))
                    {
                        // Without the list nothing is restored. The BackupNewFiles copy made above
                        // is kept.
                        Manager.Log.Info(string.Format("There is no list of files to restore."));
                        return;
                    }
                    FileInfo fBUlist = new FileInfo("WelleTecBU.xml");

                    XmlSerializer deserializer = new XmlSerializer(typeof(List<WelleTecBackupFiles>));
                    TextReader textReader = new StreamReader(fBUlist.FullName);
                    List<WelleTecBackupFiles> BUfilelist = (List<WelleTecBackupFiles>)deserializer.Deserialize(textReader);
                    textReader.Close();

                    foreach (WelleTecBackupFiles BUfile in BUfilelist)
                    {
                        // Looks for each listed file in the backup folder. Entries with no
                        // backed-up copy are skipped without a log line.
                        FileInfo f = new FileInfo(Path.Combine(backup, BUfile.BUfilename));
                        if (f.Exists)
                        {
                            try
                            {
                                // NONE entries are logged and left as installed by the new
                                // version.
                                if (BUfile.BUrestorfile == WelleTecBackupFiles.BUAction.NONE)
                                {
                                    Manager.Log.Info(string.Format("Skipping '{0}' ", f.FullName));
                                    continue; //skip
                                }

                                string fileBU = Path.Combine(Manager.Settings.InstallFolder, BUfile.BUfilename);

                                if (string.IsNullOrEmpty(fileBU))
                                    continue;

                                // RESTORE and APPEND both first overwrite the newly installed file
                                // with the old copy.
                                File.Copy(f.FullName, fileBU, true);
                                // For APPEND, a file named whitelist.txt, compared without case,
                                // is merged by key. Any other file gets the append file's raw text
                                // added after the restored text, so an old "a" plus a new "b"
                                // becomes "ab".
                                if (BUfile.BUrestorfile == WelleTecBackupFiles.BUAction.APPEND)
                                {
                                    string appendfile = Path.Combine(Manager.Settings.InstallFolder, BUfile.BUappendfilename);
                                    if (
                                        string.Compare(Path.GetFileName(fileBU), "whitelist.txt", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        Manager.Log.Info(string.Format("Appending '{0}' to {1} ", appendfile, fileBU));
                                        AppendWhitelist(appendfile, fileBU);
                                    }
                                    else
                                    {
                                        string cBU = File.ReadAllText(fileBU);
                                        string cNewfile = File.ReadAllText(appendfile);
                                        File.WriteAllText(fileBU, cBU + cNewfile);
                                    }
                                }
                                Manager.Log.Info(string.Format("Restored '{0}' ", f.FullName));
                            }
                            catch (Exception ex)
                            {
                                // A failure on one entry is logged and the loop goes on to the
                                // next entry.
                                Manager.Log.Error(string.Format("Error restoring '{0}' {1}. Skipping. ", f.FullName, ex.Message));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures outside the per-file loop, such as a bad XML list, are logged and
                    // then reported as a localized warning. Nothing is rethrown, so the upgrade
                    // finishes.
                    Manager.Log.Error(string.Format("Could not restore files "));
                    string s = loc.Get("CantRestorepOldFiles", "Problem occurred while restoring previous WelleTec files: {0}");
                    s = string.Format(s, ex.Message);
                    Manager.Log.Warning(s);
                }
            }

            private static void AppendWhitelist(string source, string target)
            {
                // The three header lines, each followed by Environment.NewLine, form the start of
                // the rewritten whitelist.
                string headers = string.Format("{0}{3}{1}{3}{2}{3}",
                    ";Use a semi-colon as the first character of a line to create a comment.",
                    ";To remove from the whitelist, either remove the line or insert a\\r\\n",
                    ";semi-colon in the front of the line.\\r\\n",
                    Environment.NewLine);

                // Keys are the trimmed text before the first semicolon, and values are the text
                // between the first and second semicolons. For "host1 ; main", the key is "host1"
                // and the value is " main". Lines that start with a semicolon have an empty first
                // part and are dropped.
                Dictionary<string, string> whitelist = new Dictionary<string, string>();

                var targetLines = File.ReadAllLines(target);
                var appendLines = File.ReadAllLines(source);

                // The target (restored) lines are read first, so when a key repeats, the existing
                // value wins. The append file can only add keys not already present, compared
                // case-sensitively.
                foreach (string x in targetLines)
                {
                    string[] words = x.Split(';');

                    if (!string.IsNullOrEmpty(words[0]) && !whitelist.ContainsKey(words[0].Trim()))
                        whitelist.Add(words[0].Trim(), words.Length > 1 ? words[1] : string.Empty);
                }

                foreach (string y in appendLines)
                {
                    var words = y.Split(';');
                    if (!string.IsNullOrEmpty(words[0]) && !whitelist.ContainsKey(words[0].Trim()))
                        whitelist.Add(words[0].Trim(), words.Length > 1 ? words[1] : string.Empty);
                }

                // StreamWriter with only a path overwrites the target, so the file is rebuilt from
                // the headers and the dictionary alone.
                using (var writer = new StreamWriter(target))
                {
                    // Writing NewLine inside WriteLine leaves a blank line between the headers and
                    // the entries.
                    writer.WriteLine("{0}{1}", headers, Environment.NewLine);
                    foreach (var entry in whitelist)
                    {
                        // Each entry becomes key, tab, "; " and the value. The value keeps its
                        // original spacing, so " main" is written as "host1\t;  main".
                        writer.WriteLine("{0}\t; {1}", entry.Key, entry.Value);
                    }
                }
            }
        }
        #endregion

        #region UnregisterCom
        /// <summary>
        /// UnregisterCom Task
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is intended to be used in a Single Threaded Apartment environment")]
        class UnregisterCom : CommonInstallTask
        {
            public UnregisterCom()
            {
                // A five-second estimate, used only for progress timing.
                this.ExpectedRunDuration = TimeSpan.FromSeconds(5.0);
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "WelleTec.Tools.Localization.Localizer.Get(System.String,System.String)", Justification = "Resource loaded from resource file, to be localized in the translated version of the resource file")]
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageUnregisterCOM", "Unregistering COM files");

                // Unregisters the COM files under the install folder. OnEvaluate queues this only
                // for a removal.
                ComRegistrar.UnregisterAllComFiles(this.Manager.Settings.InstallFolder, Manager.Log);
            }
        }
        #endregion
    }
}
