/*
 * Configures the product database on SQL Server as one install task. Preflight decides from the
 * upgrade, modify and SQL install type flags whether the task applies. Evaluation settles
 * DatabaseConfigurationMode and the expected run time. Pages walks the user through a mode page
 * and one cached sub-sequence per mode, and those write connection strings into Manager.Settings.
 * OnRun reads those settings, tests the admin connection, calls the matching SqlConfig operation,
 * and finally records the server and login in the registry. Pages must run before OnRun, because
 * OnRun depends on the mode and connection strings that the pages leave in the settings.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using CommonInstall.Pages;
using Microsoft.Win32;
using WelleTec.Install;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.IO;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall.Tasks.Configuration
{
    public class ConfigureDatabase : CommonInstallTask
    {
        private static readonly Localizer loc = new Localizer();
        private DbCreateNewSequence createNewSequence;
        private DbJoinSharedSequence joinSharedSequence;
        private DatabaseInstallModePage modePage;
        private DbTakeControlSequence takeControlSequence;
        private DbUpgradeSequence upgradeSequence;
        private DbUseEmptySequence useEmptySequence;

        public ConfigureDatabase()
        {
            Name = loc.Get("Name", "WelleTec Database Configuration");
            Description = loc.Get("Description", "Configures the WelleTec database on the SQL server.");

            // The shared connection-string task is registered as a prerequisite with Disabled set
            // to true before it is added to PreTasks.
            var sql = SharedTasks.Get<GetSqlConnectionString>();
            sql.Disabled = true;
            PreTasks.Add(sql);
        }

        protected override bool OnPreflight()
        {
            // The result is worked out in three steps, and later steps override earlier ones. It
            // starts true only for an upgrade over a typical Express install. A modify on a server
            // that already has a data source forces false. A non-upgrade with a custom Express or
            // existing server forces true. Example: a modify with UseExisting and a known data
            // source becomes false, then true, so the task applies. A non-upgrade typical Express
            // install stays false.
            bool ret = Manager.Settings.IsUpgrade &&
                       Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressTypical;
            if (Manager.Settings.IsModify && Manager.Settings.SqlConnectionStringInfo.HasDataSource)
            {
                ret = false;
            }

            if (!Manager.Settings.IsUpgrade)
            {
                if (Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressCustom ||
                    Manager.Settings.SqlInstallType == SqlInstallType.UseExisting)
                {
                    ret = true;
                }
            }

            return ret;
        }

        protected override TaskVerdict OnEvaluate()
        {
            Task task;
            // The service account task is added as a prerequisite only when it is registered in
            // SharedTasks.
            if (SharedTasks.TryGet<GetServiceAccount>(out task))
            {
                PreTasks.Add(task);
            }


            // Both Express installs always create a fresh database, so the mode is fixed here
            // regardless of what the pages chose.
            if (!Manager.Settings.IsUpgrade)
            {
                if (Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressTypical ||
                    Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressCustom)
                {
                    Manager.Settings.DatabaseConfigurationMode = DatabaseConfigurationMode.CreateNew;
                }
            }

            // ExpectedRunDuration set here feeds the progress bars in OnRun. An upgrade is
            // budgeted 20 minutes, schema creation 2 minutes and the metadata-only modes 3
            // seconds. A mode value outside the five cases stops evaluation with an exception.
            switch (Manager.Settings.DatabaseConfigurationMode)
            {
                case DatabaseConfigurationMode.CreateNew:
                    ExpectedRunDuration = TimeSpan.FromSeconds(120);
                    break;
                case DatabaseConfigurationMode.UseEmpty:
                    ExpectedRunDuration = TimeSpan.FromSeconds(120);
                    break;
                case DatabaseConfigurationMode.JoinShared:
                    ExpectedRunDuration = TimeSpan.FromSeconds(3);
                    break;
                case DatabaseConfigurationMode.TakeControl:
                    ExpectedRunDuration = TimeSpan.FromSeconds(3);
                    break;
                case DatabaseConfigurationMode.Upgrade:
                    ExpectedRunDuration = TimeSpan.FromMinutes(20);
                    break;
                default:
                    throw new InvalidOperationException(string.Format(
                        "Unsupported DatabaseConfigurationMode value '{0}'.", Manager.Settings.DatabaseConfigurationMode));
            }

            return base.OnEvaluate();
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // An upgrade offers no mode choice. Only the upgrade sub-sequence is shown.
            if (Manager.Settings.IsUpgrade)
            {
                if (this.upgradeSequence == null)
                {
                    this.upgradeSequence = new DbUpgradeSequence(Manager);
                }
                yield return this.upgradeSequence;
            }
            else
            {
                // When the wizard enters this task by stepping Back from a later task, the mode
                // page is skipped and the loop resumes at the sub-sequence for the mode already
                // chosen.
                bool showModePage = sequence.MostRecentResult != WizardResult.Back;
                while (true)
                {
                    if (showModePage)
                    {
                        if (this.modePage == null)
                        {
                            this.modePage = new DatabaseInstallModePage(Manager.Settings.DatabaseConfigurationMode);
                        }
                        yield return this.modePage;
                        // Back on the mode page leaves this task entirely.
                        if (sequence.MostRecentResult == WizardResult.Back)
                            yield break;
                    }
                    showModePage = true;

                    // The mode page offers no Upgrade option, so any value other than the four
                    // handled cases ends in the default throw.
                    Manager.Settings.DatabaseConfigurationMode = this.modePage.SelectedMode;
                    switch (Manager.Settings.DatabaseConfigurationMode)
                    {
                        case DatabaseConfigurationMode.CreateNew:
                            // Each sub-sequence is created once and kept, so values typed into its
                            // pages survive when the user goes back to the mode page and returns.
                            if (this.createNewSequence == null)
                            {
                                this.createNewSequence = new DbCreateNewSequence(Manager);
                            }
                            yield return this.createNewSequence;
                            break;
                        case DatabaseConfigurationMode.UseEmpty:
                            if (this.useEmptySequence == null)
                            {
                                this.useEmptySequence = new DbUseEmptySequence(Manager);
                            }
                            yield return this.useEmptySequence;
                            break;
                        case DatabaseConfigurationMode.JoinShared:
                            if (this.joinSharedSequence == null)
                            {
                                this.joinSharedSequence = new DbJoinSharedSequence(Manager);
                            }
                            yield return this.joinSharedSequence;
                            break;
                        case DatabaseConfigurationMode.TakeControl:
                            if (this.takeControlSequence == null)
                            {
                                this.takeControlSequence = new DbTakeControlSequence(Manager);
                            }
                            yield return this.takeControlSequence;
                            break;
                        default:
                            throw new Exception("Invalid value -- should not get here.");
                    }
                    // Back from a sub-sequence loops to the mode page, with showModePage already
                    // true. Any other result ends the loop and the task's pages.
                    if (sequence.MostRecentResult == WizardResult.Back)
                        continue;

                    break;
                }
            }
        }

        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            if (!Manager.Settings.IsUpgrade)
            {
                // A typical Express install has no user-entered connection string, so the default
                // local one is used for all three roles passed to SetConnectionStrings. The mode
                // is forced to CreateNew again here as well as in OnEvaluate.
                if (Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressTypical)
                {
                    string connectionString = InstallSqlExpressDefault.GetConnectionString(true);
                    // The password is masked in a separate builder, so only the log text is
                    // altered and the real string is still stored.
                    var logBuilder = new SqlConnectionStringBuilder(connectionString);
                    if (!string.IsNullOrEmpty(logBuilder.Password))
                    {
                        logBuilder.Password = "*****";
                    }
                    Manager.Log.Info(string.Format("SqlInstallType.InstallExpressTypical using connection string '{0}'.",
                        logBuilder.ConnectionString));
                    Manager.Settings.SqlConnectionStringInfo.SetConnectionStrings(connectionString, connectionString,
                        connectionString);
                    Manager.Settings.DatabaseConfigurationMode = DatabaseConfigurationMode.CreateNew;
                }
            }

            switch (Manager.Settings.DatabaseConfigurationMode)
            {
                case DatabaseConfigurationMode.CreateNew:
                    feedback.Message = loc.Get("ProgressMessage", "Configuring new database");
                    feedback.Progress.ExpectedDuration = ExpectedRunDuration;
                    feedback.Progress.Message = loc.Get("ProgressMessageCreateNew", "Generating database schema");
                    // The new database does not exist yet, so the test and the admin string omit
                    // the initial catalog. CommonInitialCatalog is passed separately as the
                    // database for SqlConfig.Install to build.
                    Validate(SqlConnectionStringOptions.NoInitialCatalog);
                    SqlConfig.Install(Manager.Settings.InstallFolder,
                        Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin,
                            SqlConnectionStringOptions.NoInitialCatalog),
                        Manager.Settings.SqlConnectionStringInfo.CommonInitialCatalog,
                        Manager.Settings.ServerGuid, Manager.Settings.CollectiveGuid, Manager.Log,
                        Manager.Settings.SqlCommandTimeout);
                    break;
                case DatabaseConfigurationMode.UseEmpty:
                    feedback.Message = loc.Get("ProgressMessage", "Configuring existing database");
                    feedback.Progress.ExpectedDuration = ExpectedRunDuration;
                    feedback.Progress.Message = loc.Get("ProgressMessageUseEmpty", "Generating database schema");
                    // Here the empty database already exists, so the test and the install both use
                    // the admin string with its catalog.
                    Validate(SqlConnectionStringOptions.None);
                    SqlConfig.Install(Manager.Settings.InstallFolder,
                        Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                        Manager.Settings.SqlConnectionStringInfo.CommonInitialCatalog,
                        Manager.Settings.ServerGuid, Manager.Settings.CollectiveGuid, Manager.Log,
                        Manager.Settings.SqlCommandTimeout);
                    break;
                case DatabaseConfigurationMode.JoinShared:
                    feedback.Message = loc.Get("ProgressMessageJoinCollective", "Joining shared database");
                    Validate(SqlConnectionStringOptions.None);
                    // Joining only registers this server's ServerGuid and CollectiveGuid against
                    // the shared database. No schema is generated, which is why the expected
                    // duration is seconds.
                    SqlConfig.Join(Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                        Manager.Settings.ServerGuid, Manager.Settings.CollectiveGuid, Manager.Log,
                        Manager.Settings.SqlCommandTimeout);
                    break;
                case DatabaseConfigurationMode.TakeControl:
                    feedback.Message = loc.Get("ProgressMessageUseExisting", "Taking ownership of existing database");
                    Validate(SqlConnectionStringOptions.None);
                    Guid serverGuid;
                    // SqlConfig.Connect reads the server GUID out of the existing database. That
                    // GUID then becomes both ServerGuid and CollectiveGuid, so this server takes
                    // the database's identity. An empty GUID aborts the run with an exception.
                    SqlConfig.Connect(Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                        Manager.Log, Manager.Settings.SqlCommandTimeout, out serverGuid);
                    if (serverGuid != Guid.Empty)
                    {
                        Manager.Settings.ServerGuid = serverGuid;
                        Manager.Settings.CollectiveGuid = serverGuid;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("Cannot retrieve ServerGuid from existing database '{0}'.", serverGuid));
                    }
                    break;
                case DatabaseConfigurationMode.Upgrade:
                    feedback.Message = loc.Get("ProgressMessageCheckUpgrade", "Checking database upgrade situation");
                    Validate(SqlConnectionStringOptions.None);
                    // The admin connection is checked first, so an up-to-date database is left
                    // alone and only a message is shown.
                    if (SqlConfig.DoesDatabaseNeedUpgrade(
                        Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin)))
                    {
                        feedback.Message = loc.Get("ProgressMessage", "Upgrading database");
                        feedback.Progress.ExpectedDuration = ExpectedRunDuration;
                        feedback.Progress.Message = loc.Get("ProgressMessageJoinCollective", "Upgrading database");
                        SqlConfig.Upgrade(Manager.Settings.InstallFolder,
                            Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                            Manager.Settings.ServerGuid,
                            Manager.Log, Manager.Settings.SqlCommandTimeout);
                    }
                    else
                    {
                        feedback.Message = loc.Get("ProgressMessageUpgradeNotNeeded", "Database upgrade not needed");
                    }
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Unsupported DatabaseConfigurationMode value '{0}'.", Manager.Settings.DatabaseConfigurationMode));
            }

            // The registry records the user-role connection: the data source always, and the SQL
            // login only when integrated security is off. With a SQL login, any existing SqlPwd
            // value is deleted and the password itself is never written here.
            var builder = new SqlConnectionStringBuilder(
                        Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.User));

            RegistryUtil.SetValue("\\HKLM\\SOFTWARE\\WelleTec\\Install", "SqlServer", builder.DataSource);
            if (!builder.IntegratedSecurity)
            {
                RegistryUtil.SetValue("\\HKLM\\SOFTWARE\\WelleTec\\Install", "SqlUid", builder.UserID);

                if (RegistryUtil.Exists("\\HKLM\\SOFTWARE\\WelleTec\\Install", "SqlPwd"))
                {
                    RegistryUtil.Delete("\\HKLM\\SOFTWARE\\WelleTec\\Install", "SqlPwd");
                }
            }
        }

        /// <summary>
        /// Every OnRun mode calls this before its SqlConfig operation. It tests the admin
        /// connection string, built with the given options, as the user running the installer, with
        /// the ThrowException work-monitor option.
        /// </summary>
        private void Validate(SqlConnectionStringOptions options)
        {
            string connectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin,
                options);
            var sqlTester = new SqlTester(Manager);
            sqlTester.TestDatabaseConnection(connectionString, ServiceCredentials.ExecutingUser,
                WorkMonitorFeatures.ThrowException);
        }
    }
}
