/*
 * Wizard page offering three feature presets: a typical client set, an admin client set, or a
 * custom selection. The constructor preselects the preset that matches the manager's current
 * feature selection. OnPageBegin checks the matching radio button, and the radio handlers keep
 * selectedPrepack and the description label in step with the user's choice. On Next, the chosen
 * preset's feature types are applied to the manager unless the selection already matches, and the
 * base class decides whether a Custom choice resets the selection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CommonInstall.Features;
using WelleTec.Tools.Localization;

namespace CommonInstall.Pages
{
    public class FeaturePackClientPage : FeaturePackPage
    {
        #region Fields
        private static readonly Localizer loc = new Localizer();

        /// <summary>
        /// The base constructor runs first, so radioCustom and labelDescription already exist when
        /// InitializeComponent here moves radioCustom and hooks a second handler to it. Each
        /// description text is looked up by key, with a default string passed alongside.
        /// </summary>
        private FeaturePackClientPage()
        {
            InitializeComponent();

            clientDescription = loc.Get("ClientDescription",
                "Installs a typical WelleTec Client including FaxUtil, Outlook Fax Extensions, and WelleTec print driver.");
            adminClientDescription = loc.Get("AdminClientDescription",
                "Installs WelleTec Enterprise Fax Manager, FaxUtil, and WelleTec print driver.");
            customDescription = loc.Get("CustomDescription",
                "Allows you to choose a customized set of features.  Defaults to Typical WelleTec Client.");
        }

        /// <summary>
        /// When any feature already has a state above None, the matching preset is preselected; for
        /// example, a selection equal to the admin set yields AdminClient. A Custom match clears
        /// ResetCustomFirstTime, so the first Next on Custom keeps the existing selection instead
        /// of replacing it with the typical client set.
        /// </summary>
        public FeaturePackClientPage(CommonInstallManager manager) : this()
        {
            Manager = manager;

            // Check to see if client package already exists.  Choose it if so.
            if (manager.Features.GetHighestFeatureState() > FeatureState.None)
            {
                selectedPrepack = FindPrepackMatchingCurrentState();
                if (selectedPrepack == ClientPrepack.Custom)
                    ResetCustomFirstTime = false;
            }
            else
                selectedPrepack = ClientPrepack.Client;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Maps the base search's index onto the enum by argument order: 0 is the typical client
        /// set, 1 is the admin set, and -1 (no match) becomes Custom. Reordering the arguments
        /// would change this mapping.
        /// </summary>
        private ClientPrepack FindPrepackMatchingCurrentState()
        {
            int prepackIndex = FindPrepackMatchingCurrentState(typicalClientFeatures, typicalAdminClientFeatures);
            ClientPrepack res;
            if (prepackIndex == 0)
                res = ClientPrepack.Client;
            else if (prepackIndex == 1)
                res = ClientPrepack.AdminClient;
            else
                res = ClientPrepack.Custom;
            return res;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Checking a radio button raises its CheckedChanged handler, which sets selectedPrepack to
        /// the same value and fills labelDescription.
        /// </summary>
        protected override void OnPageBegin()
        {
            base.OnPageBegin();

            switch (selectedPrepack)
            {
                case ClientPrepack.Client:
                    radioClient.Checked = true;
                    break;
                case ClientPrepack.AdminClient:
                    radioAdminClient.Checked = true;
                    break;
                case ClientPrepack.Custom:
                    radioCustom.Checked = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnNext(WelleTec.Tools.UI.Wizard.WizardCancelableEventArgs e)
        {
            base.OnNext(e);

            if (!e.Cancel)
            {
                // A preset is applied only when the current selection differs, so a selection that
                // already matches is left as it is. Custom changes nothing here;
                // SpecialCustomUpdate then decides whether to reset it.
                switch (selectedPrepack)
                {
                    case ClientPrepack.Client:
                        if (FindPrepackMatchingCurrentState() != ClientPrepack.Client)
                            Manager.Features.QuickSelect(typicalClientFeatures);
                        break;
                    case ClientPrepack.AdminClient:
                        if (FindPrepackMatchingCurrentState() != ClientPrepack.AdminClient)
                            Manager.Features.QuickSelect(typicalAdminClientFeatures);
                        break;
                    case ClientPrepack.Custom:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                SpecialCustomUpdate(selectedPrepack == ClientPrepack.Custom);
            }
        }

        /// <summary>
        /// Custom starts from the typical client set instead of the base class's empty selection.
        /// </summary>
        protected override void OnResetCustom()
        {
            Manager.Features.QuickSelect(typicalClientFeatures);
        }

        #endregion

        #region Constants
        /// <summary>
        /// Instance field initializers run before any constructor body, so both arrays exist when
        /// the constructor compares them against the current state.
        /// </summary>
        private readonly Type[] typicalAdminClientFeatures = new Type[] {
			typeof(Features.FaxUtilFeature),typeof(Features.FaxCtrlFeature),
			typeof(Features.EFMFeature)};
        private readonly Type[] typicalClientFeatures = new Type[] {
			typeof(Features.FaxUtilFeature),typeof(Features.FaxCtrlFeature), typeof(Features.OutlookAdvancedFeature)};
        #endregion

        private ClientPrepack selectedPrepack;

        private enum ClientPrepack
        {
            Client,
            AdminClient,
            Custom
        }

        /// <summary>
        /// Each radio handler sets selectedPrepack to its own option and shows that option's
        /// description.
        /// </summary>
        private void radioClient_CheckedChanged(object sender, EventArgs e)
        {
            selectedPrepack = ClientPrepack.Client;
            labelDescription.Text = clientDescription;
        }

        private void radioAdminClient_CheckedChanged(object sender, EventArgs e)
        {
            selectedPrepack = ClientPrepack.AdminClient;
            labelDescription.Text = adminClientDescription;
        }

        private void radioCustom_CheckedChanged(object sender, EventArgs e)
        {
            selectedPrepack = ClientPrepack.Custom;
            labelDescription.Text = customDescription;
        }

        private readonly string
            adminClientDescription,
            clientDescription,
            customDescription;

        private IContainer components;
        private RadioButton radioAdminClient;
        private RadioButton radioClient;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// radioCustom is created by the base InitializeComponent; here it is moved up below the
        /// two preset radios and given TabIndex 2. The SetChildIndex calls leave radioAdminClient
        /// frontmost, then radioCustom, then radioClient.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioClient = new System.Windows.Forms.RadioButton();
            this.radioAdminClient = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioCustom
            // 
            this.radioCustom.Location = new System.Drawing.Point(3, 79);
            this.radioCustom.TabIndex = 2;
            this.radioCustom.CheckedChanged += new System.EventHandler(this.radioCustom_CheckedChanged);
            // 
            // radioClient
            // 
            this.radioClient.AutoSize = true;
            this.radioClient.Location = new System.Drawing.Point(3, 3);
            this.radioClient.Name = "radioClient";
            this.radioClient.Size = new System.Drawing.Size(88, 17);
            this.radioClient.TabIndex = 0;
            this.radioClient.TabStop = true;
            this.radioClient.Text = "Typical Client";
            this.radioClient.UseVisualStyleBackColor = true;
            this.radioClient.CheckedChanged += new System.EventHandler(this.radioClient_CheckedChanged);
            // 
            // radioAdminClient
            // 
            this.radioAdminClient.AutoSize = true;
            this.radioAdminClient.Location = new System.Drawing.Point(3, 41);
            this.radioAdminClient.Name = "radioAdminClient";
            this.radioAdminClient.Size = new System.Drawing.Size(83, 17);
            this.radioAdminClient.TabIndex = 1;
            this.radioAdminClient.TabStop = true;
            this.radioAdminClient.Text = "Admin Client";
            this.radioAdminClient.UseVisualStyleBackColor = true;
            this.radioAdminClient.CheckedChanged += new System.EventHandler(this.radioAdminClient_CheckedChanged);
            // 
            // FeaturePackClientPage
            // 
            this.Controls.Add(this.radioAdminClient);
            this.Controls.Add(this.radioClient);
            this.Name = "FeaturePackClientPage";
            this.Controls.SetChildIndex(this.radioClient, 0);
            this.Controls.SetChildIndex(this.radioCustom, 0);
            this.Controls.SetChildIndex(this.radioAdminClient, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
