/*
 * Decides how a SQL Server is provided for the product and hands any actual installation to a
 * shared pre-task. On a fresh install, the nested settings class runs the wizard pages, or parses
 * the command line, to choose an existing server or a typical or custom SQL Express install.
 * OnEvaluate then turns that choice into a pre-task. On an upgrade, it examines the configured
 * server and either queues a local express upgrade or asks the user to act. Whenever a pre-task is
 * queued, this task hides itself and shows that pre-task's status text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleTec.Tools.Database;
using CommonInstall.Pages;
using WelleTec.Tools.Localization;
using TaskWizard;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Text;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// Prepares Server for us.
    /// </summary>
    public class PrepareSqlServer : CommonInstallTask
    {
        static readonly Localizer loc = new Localizer();
        /// <summary>
        /// Used when starting a local SQL Server before its edition and version are checked; the
        /// limit is one minute.
        /// </summary>
        static readonly TimeSpan sqlStartTimeout = new TimeSpan(0, 1, 0);

        #region SqlUpgradeType

        /// <summary>
        /// The result of inspecting the configured server during an upgrade; it is used only inside
        /// OnEvaluate.
        /// </summary>
        enum SqlUpgradeType
        {
            None,
            LocalMsdeUpgrade,
            RemoteMsdeUpgrade,
            Remote2000Upgrade
        }

        #endregion

        #region PrepareSqlServerSettings

        /// <summary>
        /// Describes the settings for SQL Server.
        /// </summary>
        public class PrepareSqlServerSettings :  TaskSettings
        {

            #region Fields

            /// <summary>
            /// Defaults to an existing server, so with no command-line option and no wizard input,
            /// nothing is installed.
            /// </summary>
            SqlInstallType installType = SqlInstallType.UseExisting;
            bool completed = false;
            SqlNewOrExistingPage sqlNewOrExistingPage;
            SqlExpressModePage sqlExpressModePage;

            #endregion

            #region Properties

            /// <summary>
            /// What type of SQL will be installed (fresh or upgrade).
            /// </summary>
            public SqlInstallType InstallType
            {
                get { return installType; }
                set { installType = value; }
            }

            #region Completed

            /// <summary>
            /// Have these settings been completed?
            /// </summary>
            public bool Completed
            {
                get { return completed; }
            }

            #endregion

            #endregion

            #region Behaviors

            /// <summary>
            /// Parses command line args.
            /// </summary>
            /// <param name="args"></param>
            public override void Parse(string[] args)
            {
                base.Parse(args);
                
                  // The current value is the fallback when the option is absent.
                  installType = CommandLine.GetOptionValue(args, "sqlServerMode", installType);

            }

            #region Pages

            /// <summary>
            /// Prepares this instance for being displayed on a wizard.
            /// </summary>
            /// <param name="sequence"></param>
            public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
            {
               
                if (sqlNewOrExistingPage == null)
                    sqlNewOrExistingPage = new SqlNewOrExistingPage(SqlInstallType.None);

                // The express page is preselected to Typical when the current choice is Typical or
                // UseExisting, including the UseExisting default.
                if(sqlExpressModePage==null)
                    sqlExpressModePage = new SqlExpressModePage(installType== SqlInstallType.InstallExpressTypical || this.installType == SqlInstallType.UseExisting);

                // Arriving here with Back means the user came back from a later page, so the first
                // pass skips the new-or-existing page and resumes at the express page. With
                // UseExisting, no page is shown on that pass, and the loop condition, still Back,
                // brings the new-or-existing page up on the next pass.
                bool showNewOrExisting = sequence.MostRecentResult != WizardResult.Back;
                do
                {
                    if (showNewOrExisting)
                    {
                        //if the user changed there mind.
                        //only mutate the install type if we are installing express - else its prepostioned in prechecks, ex DC. 
                        yield return sqlNewOrExistingPage;
                        // Back on the first page leaves this task's pages entirely and does not
                        // set completed.
                        if (sequence.MostRecentResult == WizardResult.Back)
                            yield break;
                        // The page's choice replaces whatever Parse or a previous pass had stored.
                        this.installType = sqlNewOrExistingPage.SelectedType;
                    }
                    showNewOrExisting = true;

                    // Only an express choice needs the Typical or Custom question.
                    if (this.installType != SqlInstallType.UseExisting)
                    {
                        yield return sqlExpressModePage;

                        // Back leaves installType unchanged and, through the loop condition,
                        // returns to the new-or-existing page.
                        if (sequence.MostRecentResult == WizardResult.Next)
                            installType = this.sqlExpressModePage.Typical ? SqlInstallType.InstallExpressTypical : SqlInstallType.InstallExpressCustom;
                    }
                }
                while (sequence.MostRecentResult == WizardResult.Back);

                // This is reached only once the loop has ended with a result other than Back.
                completed = true ;
                yield break;

            }


            #endregion Pages

            #endregion
        }

        #endregion

        #region Fields

        PrepareSqlServerSettings mySettings = new PrepareSqlServerSettings();
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PrepareSqlServer"/> class.
        /// </summary>
        public PrepareSqlServer()
        {
            Name = loc.Get("Name", "Microsoft SQL Server");
            ShortName = loc.Get("ShortName", "SQL Server");
            Description = loc.Get("Description", "WelleTec requires a Microsoft SQL Server.");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The settings for this task.
        /// </summary>
        override protected TaskSettings MySettings
        {
            get { return mySettings; }
            // The cast throws if settings of another type are assigned.
            set { mySettings = (PrepareSqlServerSettings)value; }
        }

      

      
        /// <summary>
        /// Text to display in the user interface describing this task.
        /// </summary>
        public override string StatusText
        {
            get 
            { 
                // While a pre-task is queued, this task is hidden, so the UI reports the first
                // pre-task's status.
                if (PreTasks.Count == 0) 
                    return base.StatusText;
                else
                    return PreTasks[0].StatusText;
            }
        }

        #endregion

        #region Behaviors

        /// <summary>
        /// Preflight step.  Evaluate our environment.
        /// </summary>
        /// <returns>If this task is able to continue.</returns>
        protected override bool OnPreflight()
        {
            // The task can continue only on a fresh install.
            return !Manager.Settings.IsUpgrade;
        }

        /// <summary>
        /// Evaluate our environment.
        /// </summary>
        /// <returns><c>true</c>  if we're ready for installation.</returns>
        protected override TaskVerdict OnEvaluate()
        {
            // Cleared on each evaluation so that repeated evaluations, for example after the user
            // changes choices, never accumulate duplicate pre-tasks.
            PreTasks.Clear();
            TaskVerdict verdict;

            if (Manager.Settings.IsUpgrade)
            {
                SqlUpgradeType type = GetSqlUpgradeType();
                switch (type)
                {
                    case SqlUpgradeType.None:
                        verdict = TaskVerdict.Complete;
                        break;
                    case SqlUpgradeType.LocalMsdeUpgrade:
                        // The upgrade itself is done by the pre-task, so this task counts as
                        // complete.
                        PreTasks.Add(SharedTasks.Get<InstallSqlExpressUpgrade>());
                        verdict = TaskVerdict.Complete;
                        break;
                    case SqlUpgradeType.RemoteMsdeUpgrade:
                        UserMessage = loc.Get("RemoteMsdeUpgrade", "The WelleTec database is currently running on Microsoft SQL Developer Edition (MSDE), which must be upgraded to SQL Server 2005 or later.  MSDE must be upgraded on the machine where it is installed.");
                        verdict = TaskVerdict.RequiresUserAction;
                        break;
                    case SqlUpgradeType.Remote2000Upgrade:
                        UserMessage = loc.Get("Remote2000Upgrade", "The WelleTec database is currently running on Microsoft SQL Server 2000, which must be upgraded to Microsoft SQL Server 2005 or later. Microsoft SQL Server 2000 must be upgraded on the machine where it is installed.");
                        verdict = TaskVerdict.RequiresUserAction;
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("Unsupported SqlUpgradeType value '{0}'.", type));
                }
            }
            else
            {
                switch (mySettings.InstallType)
                {
                    case SqlInstallType.UseExisting:
                        verdict = TaskVerdict.Complete;
                        break;
                    case SqlInstallType.InstallExpressTypical:
                        PreTasks.Add(SharedTasks.Get<InstallSqlExpressDefault>());
                        verdict = TaskVerdict.Complete;
                        break;
                    case SqlInstallType.InstallExpressCustom:
                        PreTasks.Add(SharedTasks.Get<InstallSqlExpress>());
                        verdict = TaskVerdict.Complete;
                        break;
                    default:
                        throw new Exception(string.Format("Unsupported or invalid SqlInstallType value '{0}'.", mySettings.InstallType));
                }
                // This records the final choice in the shared settings; it happens only on the
                // non-upgrade path.
                Manager.Settings.SqlInstallType = mySettings.InstallType;
            }
            // The task stays visible only when it delegates nothing.
            Visible = PreTasks.Count == 0;
            return verdict;
        }

        private SqlUpgradeType GetSqlUpgradeType()
        {
            RfDbConnection connection = new RfDbConnection(Manager.Settings.WelleTecServerName, true);
            bool isLocalhost = connection.IsLocalServer;
            if (isLocalhost)
            {
                // A local server must be running before it can be queried; failing to start it
                // within the timeout aborts evaluation with an exception.
                if (!SqlHelper.StartLocalServer(connection.Server, sqlStartTimeout))
                    throw new Exception(string.Format(loc.Get("CantStartLocalSQL", "Unable to start the local SQL Server '{0}' that was specified by the WelleTec connection string."), connection.Server));
            }
            if (DbHelper.IsMsde(connection))
            {
                if (isLocalhost)
                    return SqlUpgradeType.LocalMsdeUpgrade;
                else
                    return SqlUpgradeType.RemoteMsdeUpgrade;
            }
            // Any version string containing "8.00." maps to Remote2000Upgrade, for local and
            // remote servers alike. For example, "8.00.2039" gives Remote2000Upgrade and
            // "9.00.1399" gives None.
            return DbHelper.GetSQLVersion(connection.ConnectionString).Contains("8.00.") ? SqlUpgradeType.Remote2000Upgrade : SqlUpgradeType.None;
        }

        /// <summary>
        ///  Returns the pages that this task adds to a wizard for user input.
        /// </summary>
        /// <param name="sequence"></param>
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // The page sequence and its state live in the settings object.
            return mySettings.Pages(sequence);
        }

      
        #endregion
    }
}
