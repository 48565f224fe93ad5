/*
 * Shows the tasks that the manager's features produce for one chosen feature action, picked from a
 * drop-down. Until the actions are listed, SelectedAction reads and writes
 * initiallySelectedAction; after that, selectedAction and the combo box hold the choice.
 * OnDetermineTasks builds the task list from selectedAction. The updatingSelectedAction flag keeps
 * selection changes made in code from rebuilding the tree from the handler.
 */
using System;
using System.Windows.Forms;
using CommonInstall.Features;
using TaskWizard;
using TaskWizard.Pages;
namespace CommonInstall.Pages
{
    public partial class InstallTaskTestPage : TaskTestPage
    {
        readonly CommonInstallManager manager;
        FeatureActions initiallySelectedAction = FeatureActions.Prepare;
        bool populatedActions;
        FeatureActions selectedAction;
        bool updatingSelectedAction;

        /// <summary>
        /// Leaves manager unset and skips PopulateActions, so SelectedAction keeps reading
        /// initiallySelectedAction.
        /// </summary>
        protected InstallTaskTestPage() { InitializeComponent(); }

        public InstallTaskTestPage(CommonInstallManager manager)
            : base(manager)
        {
            InitializeComponent();
            this.manager = manager;
            PopulateActions();
        }
        public FeatureActions SelectedAction
        {
            get
            {
                return populatedActions ? selectedAction : initiallySelectedAction;
            }
            set
            {
                if (!populatedActions)
                    initiallySelectedAction = value;
                else
                {
                    // Setting SelectedItem raises SelectedIndexChanged; the flag keeps that
                    // handler from rebuilding, so the tree is rebuilt once, below.
                    updatingSelectedAction = true;
                    comboTaskActions.SelectedItem = value;
                    updatingSelectedAction = false;
                    selectedAction = value;
                    PopulateTaskTree();
                }
            }
        }
        void PopulateActions()
        {
            updatingSelectedAction = true;
            comboTaskActions.Items.Clear();
            comboTaskActions.Items.Add(FeatureActions.Prepare);
            comboTaskActions.Items.Add(FeatureActions.Install);
            comboTaskActions.Items.Add(FeatureActions.Configure);
            comboTaskActions.Items.Add(FeatureActions.Deconfigure);
            comboTaskActions.Items.Add(FeatureActions.Uninstall);
            // The handler fires here under the flag, storing selectedAction without building the
            // tree.
            comboTaskActions.SelectedItem = initiallySelectedAction;
            updatingSelectedAction = false;
            populatedActions = true;
        }
        protected override TaskCollection OnDetermineTasks()
        {
            var tasks = manager.Features.GetTasksByAction(selectedAction);
            tasks.RemoveDuplicateInstances();
            tasks.Manager = manager;
            return tasks;
        }
        void comboTaskActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The choice is recorded on every change; only user-made changes rebuild the tree
            // here.
            selectedAction = (FeatureActions)comboTaskActions.SelectedItem;
            if (!updatingSelectedAction)
                PopulateTaskTree();
        }
    }
}
