/*
 * Base for the database wizard sequences. On the first start it builds two SQL connection pages,
 * one for Setup's elevated account and one for the services' account; derived sequences yield them
 * in their own order and edit them between steps. Derived classes call base.OnStart first and then
 * adjust the pages, since both are null until that call. Display text comes from one shared
 * localizer with built-in English fallbacks, and a static helper builds the error page shown for a
 * database whose version does not match.
 */
using System;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using CommonInstall.Pages;
using WelleTec.Tools.Credentials;

namespace CommonInstall.Tasks.Configuration
{
	public abstract class DbSequence : WizardSequence
	{
		#region Constructor

		/// <summary>
		/// Static initializers run in textual order, so this localizer must stay above the string
		/// fields that call it; placed below them, it would still be null when they run.
		/// </summary>
		static readonly Localizer loc = new Localizer();
		static readonly string defaultServiceConnectionTitle = loc.Get("DefaultServiceConnectionTitle", "Define a SQL connection for WelleTec services");
		static readonly string defaultServiceConnectionSubtitle = loc.Get("DefaultServiceConnectionSubtitle", "");
		static readonly string defaultServiceConnectionDescription = loc.Get("DefaultServiceConnectionDescription", "The information you enter is used to create a SQL connection string for WelleTec services.");

		static readonly string defaultSetupConnectionTitle = loc.Get("DefaultSetupConnectionTitle", "Define a SQL connection for Setup");
		static readonly string defaultSetupConnectionSubtitle = loc.Get("DefaultSetupConnectionSubtitle", "");
		static readonly string defaultSetupConnectionDescription = loc.Get("DefaultSetupConnectionDescription", "Setup must execute SQL write and create statements that require elevated account permissions.  This account is required only for Setup and is neither saved nor used by WelleTec.");

		readonly CommonInstallManager manager;

		protected DbSequence(CommonInstallManager manager)
		{
			this.manager = manager;
		}

		#endregion

		#region Statics

		public static string DefaultServiceConnectionTitle {
			get { return defaultServiceConnectionTitle; }
		}

		public static string DefaultServiceConnectionSubtitle {
			get { return defaultServiceConnectionSubtitle; }
		}

		public static string DefaultServiceConnectionDescription {
			get { return defaultServiceConnectionDescription; }
		}

		public static string DefaultSetupConnectionTitle {
			get { return defaultSetupConnectionTitle; }
		}

		public static string DefaultSetupConnectionSubtitle {
			get { return defaultSetupConnectionSubtitle; }
		}

		public static string DefaultSetupConnectionDescription {
			get { return defaultSetupConnectionDescription; }
		}

		#endregion

		#region Properties

		protected CommonInstallManager Manager {
			get { return manager; }
		}

		#endregion

		#region Locals

		/// <summary>
		/// Both pages are created only in OnStart(true) and then reused, so values entered on them
		/// survive when the user backs out of a sequence and re-enters it.
		/// </summary>
		protected SqlServerPage AdminConnectionPage;
		protected SqlServerPage ServiceConnectionPage;

		#endregion

		#region Wizard Overrides

		protected override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);

			if (firstTime)
			{
				AdminConnectionPage = new SqlServerPage(Manager);
				{
					AdminConnectionPage.Title = defaultSetupConnectionTitle;
					AdminConnectionPage.Subtitle = defaultSetupConnectionSubtitle;
					AdminConnectionPage.Description = defaultSetupConnectionDescription;
					// Upgrade permissions are only the default; a derived sequence may replace
					// them after base.OnStart, as the create-new path does with install
					// permissions.
					AdminConnectionPage.RequiredPermissions = SqlHelper.WelleTecUpgradeStatementPermissions;
					AdminConnectionPage.LockServerName = false;
					AdminConnectionPage.LockInitialCatalog = false;
					AdminConnectionPage.ShowInitialCatalog = true;
					// Setup connects as the user running it, while the service page gets no
					// account here; derived sequences set the service account on it before each
					// showing.
					AdminConnectionPage.WindowsAccount = new ServiceCredentials(ServiceCredentials.ExecutingUser);
					AdminConnectionPage.ConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin);
				}

				ServiceConnectionPage = new SqlServerPage(Manager);
				{
					ServiceConnectionPage.Title = defaultServiceConnectionTitle;
					ServiceConnectionPage.Subtitle = defaultServiceConnectionSubtitle;
					ServiceConnectionPage.Description = defaultServiceConnectionDescription;
					// Server and catalog are locked so the service connection points at the
					// database picked through the admin page; derived sequences copy those values
					// in.
					ServiceConnectionPage.LockServerName = true;
					ServiceConnectionPage.ShowInitialCatalog = true;
					ServiceConnectionPage.LockInitialCatalog = true;
					ServiceConnectionPage.ConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.User);
					ServiceConnectionPage.RequiredPermissions = SqlHelper.WelleTecNormalStatementPermissions;
				}
			}
		}

		#endregion

		#region Common Pages

		/// <summary>
		/// The flag shows the Back button; the error page keeps Next disabled, so every caller here
		/// treats any result other than Back as unreachable.
		/// </summary>
		public static PageError GetWrongDatabaseVersionPage(string databaseName, Version version, Version thisVersion)
		{
			const bool enableIgnore = true;
			// For example, database 'Common' at 2.1 with 3.0 required reads: The database 'Common'
			// is version 2.1 instead of the required 3.0.
			string message = string.Format(loc.Get("WrongDatabaseVersionText", "The database '{0}' is version {1} instead of the required {2}.  The database must be upgraded before it can be used.  See the Installation Guide for more information."), databaseName, version, thisVersion);
			string headline = loc.Get("WrongDatabaseVersionTitle", "Incorrect database version.");
			return new PageError(message, headline, "", enableIgnore);
		}

		#endregion
	}
}
