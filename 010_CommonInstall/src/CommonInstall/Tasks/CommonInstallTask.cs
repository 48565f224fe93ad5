using System.Security.Principal;
using System.ServiceProcess;
using TaskWizard;
using WelleTec.Tools;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks
{
	/// <summary>
	/// Represents a single installation task including an evaluation stage and an execution stage.
	/// The evaluation stage is used to determine whether or not the task should be executed and
	/// the execution stage is used to do the actual work.
	/// </summary>
    public abstract class CommonInstallTask : Task
    {
        private string shortName;
        /// <summary>
        /// Gets a reference to the installation manager.
        /// </summary>
        new public CommonInstallManager Manager
        {
            // The cast assumes the base manager is always a CommonInstallManager.
            get { return (CommonInstallManager)base.Manager; }
        }

        /// <summary>
        /// Falls back to Name when no short name is set or it is empty, so this never returns a
        /// blank short name unless Name is blank.
        /// </summary>
        public string ShortName
        {
            get
            {
                if (string.IsNullOrEmpty(shortName))
                    return Name;
                return shortName;
            }
            set
            {
                shortName = value;
            }
        }

    }
}
