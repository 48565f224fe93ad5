using System;
using TaskWizard;
using WelleTec.Tools.Service;
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.IO;
using System.IO;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// This task installs Microsoft SQL Express.
    /// </summary>
    public class InstallSqlExpress : InstallTask
    {
        static readonly Localizer loc = new Localizer();

        /// <summary>
        /// The default instance name.
        /// </summary>
        public const string DefaultInstance = "WelleTec";

        #region Fields

        string database;
        string instance;
        bool integratedSecurity;
        string saPassword;
        string sqlAccount;
        string sqlPassword;
        bool unattended;
        bool upgrade;

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallSqlExpress"/> class.
        /// </summary>
        #region Construction
        public InstallSqlExpress()
        {
            Name = loc.Get("Name", "Microsoft SQL Server Express");
            ShortName = loc.Get("ShortName", "SQL Express");
            Description = loc.Get("Description", "Installs Microsoft SQL Express.");
            PreTasks.Add(SharedTasks.Get<RequireWindowsServicePackForSql>());
            // Windows Installer, .NET and PowerShell minimums are prerequisites that must run
            // before this task.
            PreTasks.Add(SharedTasks.GetAccumulatedMinimum<InstallWindowsInstaller>(new Version(4, 5)));
            PreTasks.Add(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            PreTasks.Add(SharedTasks.Get<RequirePowerShell2>());
            ExpectedRunDuration = new TimeSpan(0,5,0);

            sqlAccount = WelleTec.Tools.Credentials.ServiceCredentials.SystemAccount;
            // An empty password; the account is the system account unless set otherwise.
            SqlPassword = "";

        }
        #endregion
        #region Properties

        /// <summary>
        /// The db to creatre.
        /// </summary>
        public string Database
        {
            get { return database; }
            set { database = value; }
        }

      

        /// <summary>
        /// Should we use SQL security when creating the WelleTec database.
        /// </summary>
        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        /// <summary>
        /// The SA password for newly created WelleTec instances.
        /// </summary>
        public string SAPassword
        {
            get { return saPassword; }
            set { saPassword = value; }
        }

        /// <summary>
        /// The instance name to create (if not the default).
        /// </summary>
        public string Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Install quitely.
        /// </summary>
        public bool Unattended
        {
            get { return unattended; }
            set { unattended = value; }
        }

        /// <summary>
        /// Are we upgrading to a newer SQL express.
        /// </summary>
        public bool Upgrade
        {
            get { return upgrade; }
            set { upgrade = value; }
        }

        /// <summary>
        /// The SQL account to use.
        /// </summary>
        public string SqlAccount
        {
            get { return sqlAccount; }
            set { sqlAccount = value; }
        }

        /// <summary>
        /// The password for the SQL account.
        /// </summary>
        public string SqlPassword
        {
            get { return sqlPassword; }
            set { sqlPassword = value; }
        }


        #endregion

        #region Behaviors

        /// <summary>
        /// Run this task.
        /// </summary>
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing SQL Express");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            string setupProgram = Manager.Environment.Is64Bit ? "SQLEXPR.EXE" : "SQLEXPR32.EXE";
            string setupFile = Manager.LocateSourceFile(setupProgram);

            //Extract SQL
            //http://msdn.microsoft.com/en-us/library/ms144259.aspx
            //You can also type /x:<extract path> /q
            //on the command line, replacing <extract path> with an appropriate path, to extract 
            //the installation files to a specific embedded .msi file, but not start the installer.

            string setupFolder = string.Format("{0}{1}", System.IO.Path.GetTempPath(), "SQLEXPR_ENU");

            // Setup runs from the extracted files, so extraction must finish before the install
            // launches.
            LaunchInstall("Microsoft SQL Server Express extraction", setupFile, string.Format("/Q /X:\"{0}\"", setupFolder));

            string parms = "";
            if (unattended)
                parms += "/Q ";
            if (upgrade)
                parms += "/Action=UPGRADE ";

            // SQL security mode is only requested when integrated security is off; the SA password
            // is added only if given.
            if (!integratedSecurity)
            {
                parms += @"/SECURITYMODE=SQL ";

                if (!string.IsNullOrEmpty(saPassword))
                    parms += string.Format("/SAPWD={0} ", saPassword);
            }
            if (!string.IsNullOrEmpty(instance))
                parms += string.Format( "/INSTANCENAME={0} ", instance);

            //always include this one (the install action only when not upgrading)
            //Install local instance of Microsoft SQL Server Express with NT AUTHORITY as admin 
            parms += string.Format((upgrade ? "" : "/ACTION=Install ") + "/FEATURES=SQLEngine /ADDCURRENTUSERASSQLADMIN" +
                                                                         " /IACCEPTSQLSERVERLICENSETERMS" +
                                                                         " /UPDATEENABLED=FALSE ");

            //If no username or password then we must use system processes which are not Integrated security enabled
            if (!string.IsNullOrEmpty(sqlAccount))
            {
                parms += string.Format(@"/SQLSVCACCOUNT=""{0}"" ", sqlAccount);
                parms += string.Format(@"/AGTSVCACCOUNT=""{0}"" ", sqlAccount);
                parms += string.Format(@"/SQLSYSADMINACCOUNTS=""{0}"" ", sqlAccount);
                if (!string.IsNullOrEmpty(sqlPassword))
                {
                    parms += string.Format(@"/SQLSVCPASSWORD=""{0}"" ", sqlPassword);
                    parms += string.Format(@"/AGTSVCPASSWORD=""{0}"" ", sqlPassword);
                }
            }
         
            try
            {
                // The extracted folder is deleted even if setup throws; a failed extraction would
                // also throw here on delete.
                LaunchInstall(Name, System.IO.Path.Combine(setupFolder, "setup.exe"), parms);
            }
            finally
            {
                System.IO.Directory.Delete(setupFolder, true);

            }
        }
        #endregion
    

    }

    
}
