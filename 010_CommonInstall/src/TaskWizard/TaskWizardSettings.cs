using System.ComponentModel;
using WelleTec.Tools.Text;

namespace TaskWizard
{
    /// <summary>
    /// Options for a wizard.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TaskWizardSettings : TaskSettings
    {
        /// <summary>
        /// Fields without an initializer start as false or null. Parse uses the current values as
        /// defaults, so values set before parsing survive when an option is absent.
        /// </summary>
        private bool showLogOnExit;
        private bool debug;
        private bool unattended;
        private bool quiet;
        private bool resume = false;
        private bool record = false;
        private bool simulateUnsolvableTask = false;
        private bool simulateUserActionRequiredTask = false;
        private bool simulateCriticalError = false;
        private string logFilename;
        private TaskSettingsDictionary taskSettings = new TaskSettingsDictionary();

        /// <summary>
        /// Controls how the unattended option is parsed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public const string UnattendedOption = "unattended";

        /// <summary>
        /// Controls how the debug option is parsed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public const string DebugOption = "debug";

        /// <summary>
        /// Controls how the resume option is parsed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public const string ResumeOption = "resume";

        /// <summary>
        /// Controls how the record option is parsed for debugging.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public const string RecordOption = "record";
        
        /// <summary>
        /// Controls how the quiet option is parsed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public const string QuietOption = "quiet";

        /// <summary>
        /// Constructor.
        /// </summary>
        protected TaskWizardSettings()
        {
        }

        /// <summary>
        /// Parses an unattended flag from the specified set of args.
        /// </summary>
        /// <param name="args">Args to parse.</param>
        /// <param name="defaultValue">The value to default to.</param>
        /// <returns>The unattended setting.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool ParseUnattended(string[] args, bool defaultValue)
        {
            // use generic to get unattended option
            return CommandLine.GetOptionValue<bool>(args, UnattendedOption, defaultValue);
        }

        /// <summary>
        /// Parses an quiet flag from the specified set of args.
        /// </summary>
        /// <param name="args">Args to parse.</param>
        /// <param name="defaultValue">The value to default to.</param>
        /// <returns>The quiet setting.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool ParseQuiet(string[] args, bool defaultValue)
        {
            // use generic to get quiet option
            return CommandLine.GetOptionValue<bool>(args, QuietOption, defaultValue);
        }

        /// <summary>
        /// Parses a debug flag from the specified set of args.
        /// </summary>
        /// <param name="args">Args to parse.</param>
        /// <param name="defaultValue">The value to default to.</param>
        /// <returns>The debug setting.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool ParseDebug(string[] args, bool defaultValue)
        {
            // use generic to get debug option
            return CommandLine.GetOptionValue<bool>(args, DebugOption, defaultValue);
        }

        /// <summary>
        /// Overrides base class to parse options for wizards.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public override void Parse(string[] args)
        {
            // parse the general flags
            debug = ParseDebug(args, debug);
            // Each option is read with its current field value as the default, so calling Parse
            // again only changes options present in args.
            unattended = ParseUnattended(args, unattended);
            quiet = ParseQuiet(args, quiet);

            // enforce that when we are running in quiet mode we are also running in unattended mode
            if (quiet)
            {
                // Quiet is parsed after unattended, so quiet always forces unattended on, even
                // when args set unattended to false.
                unattended = true;
            }

            // Resume and record have no Parse helper and are read directly with the same default
            // rule.
            resume = CommandLine.GetOptionValue<bool>(args, ResumeOption, resume);
            record = CommandLine.GetOptionValue<bool>(args, RecordOption, record);

            // ask task settings to parse as well
            taskSettings.Parse(args);
        }

        /// <summary>
        /// Gets or sets whether to show the log on exit.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("Whether to show the log at the end of the wizard")]
        public bool ShowLogOnExit
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return showLogOnExit; }
            [System.Diagnostics.DebuggerStepThrough]
            set { showLogOnExit = value; }
        }

        /// <summary>
        /// Gets or sets whether to run in debug mode.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("Debug")]
        [DescriptionAttribute("True to enable debug mode.")]
        public bool Debug
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return debug; }
            [System.Diagnostics.DebuggerStepThrough]
            set { debug = value; }
        }

        /// <summary>
        /// Gets or sets whether to run in record mode.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("Debug")]
        [DescriptionAttribute("True to enable record mode.")]
        public bool Record
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return record; }
            [System.Diagnostics.DebuggerStepThrough]
            set { record = value; }
        }

        /// <summary>
        /// Gets whether we are resuming after a reboot.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("True if resuming after a reboot.")]
        public bool Resume
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return resume; }
        }

        /// <summary>
        /// Gets whether to run in unattended mode.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("True if running in unattended mode.")]
        public bool Unattended
        {
            // There is no setter, so in this class only Parse sets unattended, either directly or
            // through quiet.
            [System.Diagnostics.DebuggerStepThrough]
            get { return unattended; }
        }

        /// <summary>
        /// Gets or sets whether to run in quiet mode.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("True if running in quiet mode.")]
        public bool Quiet
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return quiet; }
            [System.Diagnostics.DebuggerStepThrough]
            set { quiet = value; }
        }

        /// <summary>
        /// Gets or sets the collection of task settings.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("Settings associated with individual tasks.")]
        public TaskSettingsDictionary TaskSettings
        {
            // Replacing this dictionary after Parse discards what Parse stored in it. The worker
            // reads it when it determines tasks.
            [System.Diagnostics.DebuggerStepThrough]
            get { return taskSettings; }
            [System.Diagnostics.DebuggerStepThrough]
            set { taskSettings = value; }
        }

        /// <summary>
        /// Gets or sets the filename used for logging.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("General")]
        [DescriptionAttribute("The log file for the installation.")]
        public string LogFilename
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return logFilename; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { logFilename = value; }
        }

        /// <summary>
        /// Gets or sets whether to simulate an unsolvable task.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("Debug")]
        [DescriptionAttribute("True to simulate an unsolvable task.")]
        public bool SimulateUnsolvableTask
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return simulateUnsolvableTask; }
            [System.Diagnostics.DebuggerStepThrough]
            set { simulateUnsolvableTask = value; }
        }

        /// <summary>
        /// Gets or sets whether to simulate a user action required task.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("Debug")]
        [DescriptionAttribute("True to simulate a user action required task.")]
        public bool SimulateUserActionRequiredTask
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return simulateUserActionRequiredTask; }
            [System.Diagnostics.DebuggerStepThrough]
            set { simulateUserActionRequiredTask = value; }
        }

        /// <summary>
        /// Gets or sets whether to simulate a critical error.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [CategoryAttribute("Debug")]
        [DescriptionAttribute("True to simulate a critical error.")]
        public bool SimulateCriticalError
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return simulateCriticalError; }
            [System.Diagnostics.DebuggerStepThrough]
            set { simulateCriticalError = value; }
        }
    }
}
