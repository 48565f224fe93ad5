/*
 * Base wizard page for choosing feature presets, holding the state that derived pages share: the
 * manager, the custom and debug choices, and two flags that decide when a Custom choice resets the
 * feature selection. Derived pages call FindPrepackMatchingCurrentState to learn which preset
 * equals the manager's current selection. On Next they call SpecialCustomUpdate, so Custom is
 * reset only the first time or after another option was used. OnResetCustom supplies the reset
 * selection and can be overridden, and the page builds the Custom radio, description label and
 * debug checkbox that derived pages extend.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonInstall.Features;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Pages
{
    public class FeaturePackPage : WizardPage
    {
        #region Construction

        /// <summary>
        /// resetCustomFirstTime starts true so that the first Next with Custom selected resets the
        /// selection; a derived constructor may clear it.
        /// </summary>
        protected FeaturePackPage()
        {
            this.InitializeComponent();
            resetCustomFirstTime = true;
        }

        #endregion

        #region Fields

        private bool resetCustomFirstTime;
        /// <summary>
        /// Set whenever Next is taken with a non-Custom option, so that a later Custom choice
        /// starts fresh.
        /// </summary>
        private bool resetCustomSelections;
        private bool selectedCustom;
        private bool selectedDebug;

        /// <summary>
        /// Must be assigned by the derived page before OnPageBegin or any preset search, because
        /// both dereference it.
        /// </summary>
        private CommonInstallManager manager;

        #endregion

        #region Interface

        protected CommonInstallManager Manager
        {
            get { return manager; }
            set { manager = value; }
        }

        /// <summary>
        /// Has the user indicated they want to perform a custom installation?
        /// </summary>
        public virtual bool SelectedCustom
        {
            get { return selectedCustom; }
        }

        /// <summary>
        /// Has the user indicated they want to perform a debug installation?
        /// </summary>
        public bool SelectedDebug
        {
            get { return selectedDebug; }
            set { selectedDebug = value; }
        }

        protected bool ResetCustomFirstTime
        {
            get { return resetCustomFirstTime; }
            set { resetCustomFirstTime = value; }
        }

        /// <summary>
        /// Tries to find a matching suite of FeatureChangeRequests.
        /// </summary>
        /// <param name="prepacks">A series of class-referencing arrays (each matching to a set of features - 
        /// one for each prepack tested) that indicate features to install and not to install.</param>
        /// <returns>Index of first matching prepack.</returns>
        protected int FindPrepackMatchingCurrentState(params Type[][] prepacks)
        {
            // Compares change requests rather than feature objects: each candidate set is
            // quick-selected on a fresh collection, and its requests are checked against the
            // manager's. For example, with two prepacks where only the second matches, the loop
            // breaks at 1 and returns 1. If neither matches, the loop runs to 2 and returns -1, as
            // it also does for zero prepacks.
            int prepackIndex = 0;
            for (; prepackIndex < prepacks.Length; prepackIndex++)
            {
                Type[] types = prepacks[prepackIndex];

                //Get fresh copy of features since in meantime, features may have been selected to not install.
                FeatureCollection possibleFeatures = manager.GetFreshFeatures();

                possibleFeatures.QuickSelect(types);

                FeatureChangeRequestCollection possibleRequests = possibleFeatures.GetChangeRequests();
                FeatureChangeRequestCollection currentRequests = manager.Features.GetChangeRequests();
                if (possibleRequests.SameAs(currentRequests))
                    break;
            }

            if (prepackIndex >= prepacks.Length)
                prepackIndex = -1;
            return prepackIndex;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Should be called within first line of an overriden void OnPageBegin().
        /// </summary>
        protected override void OnPageBegin()
        {
            base.OnPageBegin();

            // The debug checkbox is shown only when the manager's settings enable debug, and it
            // shows the stored choice so that the choice survives leaving and returning to the
            // page.
            this.checkDebug.Visible = manager.Settings.Debug;
            this.checkDebug.Checked = selectedDebug;
        }

        /// <summary>
        /// Resets the custom selections when the Custom option is chosen for the first time or after another option.
        /// </summary>
        /// <param name="customSelected">True if custom button is currently selected.</param>
        public void SpecialCustomUpdate(bool customSelected)
        {
            // Trace: Next with Admin sets resetCustomSelections; then Back, Custom and Next calls
            // OnResetCustom and clears both flags; a further Back and Next with Custom keeps the
            // user's custom choices.
            if (customSelected)
            {
                if (resetCustomSelections || resetCustomFirstTime)
                    OnResetCustom();
                resetCustomFirstTime = false;
                resetCustomSelections = false;
            }
            else
                resetCustomSelections = true;
        }

        protected virtual void OnResetCustom()
        {
            // An empty type array quick-selects no preset features.
            manager.Features.QuickSelect(new Type[0]);
        }
        #endregion

        #region Control Methods

        private void radioCustom_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both checking and unchecking, so SelectedCustom follows the radio button's
            // current state.
            selectedCustom = radioCustom.Checked;
        }

        private void checkDebug_CheckedChanged(object sender, EventArgs e)
        {
            selectedDebug = checkDebug.Checked;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// radioCustom and labelDescription are protected so that derived pages can move the radio
        /// button and set the description text; the layout here is the default for pages that keep
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioCustom = new System.Windows.Forms.RadioButton();
            this.groupDescription = new System.Windows.Forms.GroupBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.checkDebug = new System.Windows.Forms.CheckBox();
            this.groupDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioCustom
            // 
            this.radioCustom.AutoSize = true;
            this.radioCustom.Location = new System.Drawing.Point(3, 153);
            this.radioCustom.Name = "radioCustom";
            this.radioCustom.Size = new System.Drawing.Size(60, 17);
            this.radioCustom.TabIndex = 6;
            this.radioCustom.TabStop = true;
            this.radioCustom.Text = "Custom";
            this.radioCustom.UseVisualStyleBackColor = true;
            this.radioCustom.CheckedChanged += new System.EventHandler(this.radioCustom_CheckedChanged);
            // 
            // groupDescription
            // 
            this.groupDescription.Controls.Add(this.labelDescription);
            this.groupDescription.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupDescription.Location = new System.Drawing.Point(257, 0);
            this.groupDescription.Name = "groupDescription";
            this.groupDescription.Size = new System.Drawing.Size(243, 312);
            this.groupDescription.TabIndex = 7;
            this.groupDescription.TabStop = false;
            this.groupDescription.Text = "Description";
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelDescription.Location = new System.Drawing.Point(17, 22);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(213, 278);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "At runtime this description is updated with information about the clicked-on item.";
            // 
            // checkDebug
            // 
            this.checkDebug.AutoSize = true;
            this.checkDebug.Location = new System.Drawing.Point(3, 292);
            this.checkDebug.Name = "checkDebug";
            this.checkDebug.Size = new System.Drawing.Size(90, 17);
            this.checkDebug.TabIndex = 12;
            this.checkDebug.Text = "Debug Tasks";
            this.checkDebug.UseVisualStyleBackColor = true;
            this.checkDebug.CheckedChanged += new System.EventHandler(this.checkDebug_CheckedChanged);
            // 
            // FeaturePackPage
            // 
            this.Controls.Add(this.checkDebug);
            this.Controls.Add(this.groupDescription);
            this.Controls.Add(this.radioCustom);
            this.Name = "FeaturePackPage";
            this.Title = "Select a typical feature set or create your own";
            this.groupDescription.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Controls

        private IContainer components;
        private GroupBox groupDescription;
        private CheckBox checkDebug;
        protected RadioButton radioCustom;
        protected Label labelDescription;

        #endregion
    }
}
