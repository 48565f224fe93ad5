/*
 * Adds the SharePoint web service feature. Its installer part joins the shared install pass,
 * configuration creates the SharePoint database objects, and deconfiguration removes them.
 * ConfigTask chooses its connection string in one of three ways. A new typical Express install
 * uses the default Express string for all roles and returns early. A modify reads and decrypts the
 * string stored in the registry. Any other run takes the admin string from settings, and the last
 * two choices are tested before the database step. RemovalTask makes a similar Express-or-registry
 * choice, and HidePassword masks passwords before any connection string is logged.
 */
using System;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;

namespace CommonInstall.Features
{
	public class SharePointWebServiceFeature : Feature
	{
		static readonly Localizer loc = new Localizer();
		const string MsiFeatureName = "SharePointWebService";

		public SharePointWebServiceFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid(@"{75EA9B7B-630F-4EA2-87A4-ADB142C48335}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec SharePoint Web Service ");
			Description = loc.Get("Description", "The WelleTec Web Service for SharePoint.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
			AutoAddWithParent = false;
		}

		/// <summary>
		/// Parses the string with SqlConnectionStringBuilder and, if Password is non-empty,
		/// replaces it with five asterisks before rebuilding. Key names may therefore come back in
		/// the builder's normalized form. For example, "Server=s;User ID=u;Password=p" returns with
		/// Password=*****, and a string without a password is returned unmasked. A string the
		/// builder rejects with ArgumentException yields "(not shown)" rather than the raw text.
		/// </summary>
		static string HidePassword(string connectionString)
		{
			try
			{
				var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
				if (!string.IsNullOrEmpty(builder.Password))
					builder.Password = "*****";
				return builder.ConnectionString;
			}
			catch (ArgumentException)
			{
				return "(not shown)";
			}
		}

		#region Generic phase sections
		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			#region Check if windows service pack is installed

			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

			#endregion

			#region Check if VC++ 2008 is installed

			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());

			#endregion

			#region Check if KB Vc10 is installed

			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());

			#endregion

			#region Check if KB Vc11 is installed

			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

			#endregion

			#region Check if dotnet 45 is installed

			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));

			#endregion

		}
		
		protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}
		
		protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}

		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}
		#endregion

		#region Tasks
       
        class ConfigTask : CommonInstall.Tasks.CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Configuring sharepoint Database entries");

                // Only a new install of the typical Express type takes this branch; an upgrade of
                // such an install falls through to the general path below.
                if (!Manager.Settings.IsUpgrade && Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressTypical)
                {
                    var mySqlDataMigrationsConnectionString = InstallSqlExpressDefault.GetConnectionString(true);

                    Manager.Log.Info(string.Format("SqlInstallType.InstallExpressTypical using connection string '{0}'.", HidePassword(mySqlDataMigrationsConnectionString)));

                    // The same Express string fills all three roles, so the admin string read back
                    // just below is this string.
                    Manager.Settings.SqlConnectionStringInfo.SetConnectionStrings(
                        mySqlDataMigrationsConnectionString,
                        mySqlDataMigrationsConnectionString,
                        mySqlDataMigrationsConnectionString);

                    Manager.Settings.DatabaseConfigurationMode = DatabaseConfigurationMode.CreateNew;

                    WelleTec.Install.SqlConfig.CreateSharePointDb(
                        Manager.Settings.InstallFolder,
                        Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                        Manager.Settings.ServerGuid,
                        Manager.Log,
                        Manager.Settings.SqlCommandTimeout);

                    // Returns without the connection test that the other paths go through.
                    return;
                }

                // The admin string from settings is the default for upgrades and for non-Express
                // install types.
                var sqlConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin);

                if (Manager.Settings.IsModify)
                {
                    // For modify, just use the WelleTec/... ADO SqlConnection as its guaranteed
                    // to have the password and be correct for existing installs.
                    sqlConnectionString = Utility.ReadRegistryValue("\\HKLM\\Software\\WelleTec", "ADO SqlConnection", string.Empty, Manager.Log);

                    CommonConnectionStringBuilder connectionStringBuilder;
                    // The registry string is parsed, its password is decrypted with the server
                    // service's information, and the result is converted back to a SqlClient
                    // connection string before testing.
                    connectionStringBuilder = CommonConnectionStringBuilder.FromDbConnectionString(sqlConnectionString);
                    connectionStringBuilder.DecryptPassword(ProductInfo.Service.Server, null);
                    sqlConnectionString = connectionStringBuilder.ToSqlConnectionString();

                }

                var sqlTester = new SqlTester(Manager);

                // ThrowException is passed to the tester. If it returns false, the else branch
                // only logs an error and no tables are created.
                if (sqlTester.TestDatabaseConnection(sqlConnectionString, ServiceCredentials.ExecutingUser, WorkMonitorFeatures.ThrowException))
                {
                    Manager.Log.Info(string.Format("SqlInstallType = '{0}' ConnectionString='{1}'.",
                                                 Manager.Settings.SqlInstallType,
                                                 HidePassword(sqlConnectionString)));

                    WelleTec.Install.SqlConfig.CreateSharePointDb(
                        Manager.Settings.InstallFolder,
                        sqlConnectionString,
                        Manager.Settings.ServerGuid,
                        Manager.Log,
                        Manager.Settings.SqlCommandTimeout);
                }
                else
                {
                    Manager.Log.Error(string.Format("Cannot connect to SQL: SqlInstallType = '{0}' ConnectionString='{1}'.",
                                                 Manager.Settings.SqlInstallType,
                                                 HidePassword(sqlConnectionString)));
                }
            }
        }

		class RemovalTask : CommonInstallTask
		{
		    static readonly Localizer locRemoval = new Localizer();

			protected override void OnRun(TaskWizard.ITaskFeedback feedback)
			{
				base.OnRun(feedback);

                feedback.Message = locRemoval.Get("ProgressMessage", "Removing sharepoint Database triggers");

                string sqlConnectionString;

                // Unlike ConfigTask, this test does not look at IsUpgrade: every typical Express
                // install uses the default Express string here.
                if (Manager.Settings.SqlInstallType == SqlInstallType.InstallExpressTypical)
                {
                    var mySqlDataMigrationsConnectionString = InstallSqlExpressDefault.GetConnectionString(true);

                    Manager.Log.Info(string.Format("SqlInstallType.InstallExpressTypical using connection string '{0}'.", HidePassword(mySqlDataMigrationsConnectionString)));

                    Manager.Settings.SqlConnectionStringInfo.SetConnectionStrings(
                        mySqlDataMigrationsConnectionString,
                        mySqlDataMigrationsConnectionString,
                        mySqlDataMigrationsConnectionString);
                    Manager.Settings.DatabaseConfigurationMode = DatabaseConfigurationMode.CreateNew;

                    sqlConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin);
                }
                else
                {
                    // Any other install type reads the stored registry string and decrypts it the
                    // same way as ConfigTask's modify path.
                    sqlConnectionString = Utility.ReadRegistryValue("\\HKLM\\Software\\WelleTec", "ADO SqlConnection", string.Empty, Manager.Log);
                    var connectionStringBuilder = CommonConnectionStringBuilder.FromDbConnectionString(sqlConnectionString);
                    connectionStringBuilder.DecryptPassword(ProductInfo.Service.Server, null);
                    sqlConnectionString = connectionStringBuilder.ToSqlConnectionString();
                    var sqlTester = new SqlTester(Manager);
                    sqlTester.TestDatabaseConnection(sqlConnectionString, ServiceCredentials.ExecutingUser, WorkMonitorFeatures.ThrowException);

                    Manager.Log.Info(string.Format("SqlInstallType = '{0}' ConnectionString='{1}'.",
                                                   Manager.Settings.SqlInstallType,
                                                   HidePassword(sqlConnectionString)));
                }

                // Both branches reach this call, each with the connection string it chose.
                WelleTec.Install.SqlConfig.RemoveSharePointDb(
                    Manager.Settings.InstallFolder,
                    sqlConnectionString,
                    Manager.Settings.ServerGuid,
                    Manager.Log,
                    Manager.Settings.SqlCommandTimeout);
			}
		}
		#endregion
	}
}
