/*
 * A wizard page that lets the user choose one preset feature bundle, or a custom choice, and
 * applies the matching feature types to the manager's feature list when moving on. The constructor
 * picks the starting preset from the manager's current feature state. OnPageBegin copies that
 * preset onto the radio buttons and checkbox. Every control event funnels into UpdatePrepack,
 * which rebuilds selectedPrepack from the controls. OnNext then commits the stored preset through
 * QuickSelect, so the controls and selectedPrepack must stay in step for the right bundle to be
 * applied.
 */
namespace CommonInstall.Pages
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Features;
    using WelleTec.Tools.Localization;
    using WelleTec.Tools.UI;
    using WelleTec.Tools.UI.Wizard;

    public class FeaturePackServerPage : FeaturePackPage
    {
        /// <summary>
        /// Shared by all instances; each description below is fetched by key, with the given text
        /// as the default.
        /// </summary>
        private static readonly Localizer loc = new Localizer();
        /// <summary>
        /// The five description strings are filled once in the private constructor and then swapped
        /// into labelDescription by the event handlers.
        /// </summary>
        private readonly string customDescription;
        private readonly string exchangeDescription;
        private readonly string serverDescription;
        private readonly string uncertifiedDescription;
        private readonly string webappsDescription;

        /// <summary>
        /// The preset the page will commit in OnNext; every control event rewrites it through
        /// UpdatePrepack.
        /// </summary>
        private ServerPrepack selectedPrepack;

        private IContainer components;
        private RadioButton radioServer;
        private RadioButton radioExchange;
        private RadioButton radioWebApps;
        private CheckBox checkUncertified;
        
        /// <summary>
        /// Sized for one entry and filled in the public constructor, before
        /// FindPrepackMatchingCurrentState first reads it.
        /// </summary>
        private readonly Type[] typicalExchangeFeatures = new Type[1];
        private readonly Type[] typicalServerFeatures = new[]
                                                            {
                                                                typeof (ServerFeature), typeof (EDCFeature),
                                                                typeof (DocTransportFeature), typeof (WorkServerFeature), typeof (EFMFeature), 
                                                                typeof (FaxUtilFeature)
                                                            };

        /// <summary>
        /// Same as typicalServerFeatures plus DialogicDriversFeature as the fourth entry, giving
        /// seven types instead of six.
        /// </summary>
        private readonly Type[] typicalServerUncertifiedFeatures = new[]
                                                                       {
                                                                           typeof (ServerFeature), typeof (EDCFeature),
                                                                           typeof (DocTransportFeature),
                                                                           typeof (DialogicDriversFeature), typeof (WorkServerFeature), typeof (EFMFeature),
                                                                           typeof (FaxUtilFeature)
                                                                       };

        private readonly Type[] typicalWebAppsFeatures = new[]
                                                             {
                                                                 typeof (RWAFeature), typeof (WebEFMFeature),
                                                                   typeof (WebClientFeature), typeof (WelleTecGalagaFeature)
                                                             };

        /// <summary>
        /// SharePointConnector has no feature array on this page; only the other values are bound
        /// to controls and arrays.
        /// </summary>
        private enum ServerPrepack
        {
            TypicalServer,
            TypicalServerUncertified,
            TypicalWebApps,
            ExchangeConnector,
            SharePointConnector,
            Custom,
        }

        /// <summary>
        /// Builds the controls before loading the strings, and the public constructor always chains
        /// through here.
        /// </summary>
        private FeaturePackServerPage()
        {
            InitializeComponent();
            serverDescription = loc.Get("ServerDescription",
                                        "Installs a WelleTec server with typical components including Enterprise Fax Manager and FaxUtil.");
            uncertifiedDescription = loc.Get("UncertifiedDescription",
                                             "Includes the Brooktrout fax board and FOIP drivers.  These drivers are not certified by Microsoft Windows Hardware Quality Labs.");
            webappsDescription = loc.Get("WebAppsDescription",
                                         "Installs WelleTec Web Access, WelleTec Web Enterprise Fax Manager, WelleTec Web Client and WelleTec Web API. Requires IIS.");
            exchangeDescription = loc.Get("ExchangeDescription",
                                          "Installs the WelleTec Connector for Exchange 2007 and later.");
            customDescription =
                loc.Get("CustomDescription",
                        "Allows you to choose a customized set of features.  Defaults to Typical WelleTec Server.");
        }

        public FeaturePackServerPage(CommonInstallManager manager)
            : this()
        {
            Manager = manager;
            typicalExchangeFeatures[0] = typeof(ExchangeConnectorFeature);
            // With no feature in any state yet, the page defaults to the uncertified typical
            // bundle, the same set OnResetCustom applies.
            if (manager.Features.GetHighestFeatureState() == FeatureState.None)
            {
                selectedPrepack = ServerPrepack.TypicalServerUncertified;
            }
            else
            {
                selectedPrepack = FindPrepackMatchingCurrentState();
                if (selectedPrepack == ServerPrepack.Custom)
                {
                    // ResetCustomFirstTime is cleared only when the current features match none of
                    // the four arrays; a fresh state or a recognised preset leaves it at its
                    // default.
                    ResetCustomFirstTime = false;
                }
            }
        }

        private ServerPrepack FindPrepackMatchingCurrentState()
        {
            // The array order here fixes the meaning of the returned index, so reordering it would
            // change which preset each index maps to.
            var type =
                FindPrepackMatchingCurrentState(new[]
                                                    { 
                                                        typicalServerFeatures, 
                                                        typicalServerUncertifiedFeatures, 
                                                        typicalWebAppsFeatures, 
                                                        typicalExchangeFeatures
                                                    });
            // Index 0 maps to TypicalServer, 1 to TypicalServerUncertified, 2 to TypicalWebApps, 3
            // to ExchangeConnector and 4 to SharePointConnector; any other value yields Custom.
            if (type == 0)
            {
                return ServerPrepack.TypicalServer;
            }
            else if (type == 1)
            {
                return ServerPrepack.TypicalServerUncertified;
            }
            else if (type == 2)
            {
                return ServerPrepack.TypicalWebApps;
            }
            else if (type == 3)
            {
                return ServerPrepack.ExchangeConnector;
            }
            else if (type == 4)
            {
                return ServerPrepack.SharePointConnector;
            }
            return ServerPrepack.Custom;
        }

        protected override void OnPageBegin()
        {
            base.OnPageBegin();
            // Setting Checked raises CheckedChanged only when the value changes, and that handler
            // calls UpdatePrepack. For TypicalServerUncertified, checking radioServer may first
            // set selectedPrepack to TypicalServer while the box is still clear. Checking the box
            // then sets TypicalServerUncertified, so the radio must be set before the box.
            switch (selectedPrepack)
            {
                case ServerPrepack.TypicalServer:
                    radioServer.Checked = true;
                    checkUncertified.Checked = false;
                    break;
                case ServerPrepack.TypicalServerUncertified:
                    radioServer.Checked = true;
                    checkUncertified.Checked = true;
                    break;
                case ServerPrepack.TypicalWebApps:
                    radioWebApps.Checked = true;
                    break;
                case ServerPrepack.ExchangeConnector:
                    radioExchange.Checked = true;
                    break;
                case ServerPrepack.Custom:
                    radioCustom.Checked = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnNext(WizardCancelableEventArgs e)
        {
            base.OnNext(e);
            // The base page may already have cancelled navigation, in which case nothing is asked
            // or applied.
            if (e.Cancel == false)
            {
                // Only the bundle without the extra drivers asks for confirmation; answering No
                // cancels the step and leaves the feature selection untouched.
                if (selectedPrepack == ServerPrepack.TypicalServer)
                {
                    var format = loc.Get("NoFaxDriversMessage",
                                         "You have selected a WelleTec server install that does not include the Brooktrout fax board and FOIP drivers.\n\nDo you wish to continue?");
                    var title = loc.Get("NoFaxDriversTitle", "No Fax Drivers");
                    if (MessageBoxPlus.Show(this, format, title, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
                if (e.Cancel == false)
                {
                    // QuickSelect runs only when the current features do not already match the
                    // chosen preset, so an existing matching selection is kept rather than
                    // reapplied. Custom leaves the selection as the user built it.
                    switch (selectedPrepack)
                    {
                        case ServerPrepack.TypicalServer:
                            if (FindPrepackMatchingCurrentState() != ServerPrepack.TypicalServer)
                            {
                                Manager.Features.QuickSelect(typicalServerFeatures);
                            }
                            break;
                        case ServerPrepack.TypicalServerUncertified:
                            if (FindPrepackMatchingCurrentState() != ServerPrepack.TypicalServerUncertified)
                            {
                                Manager.Features.QuickSelect(typicalServerUncertifiedFeatures);
                            }
                            break;
                        case ServerPrepack.TypicalWebApps:
                            if (FindPrepackMatchingCurrentState() != ServerPrepack.TypicalWebApps)
                            {
                                Manager.Features.QuickSelect(typicalWebAppsFeatures);
                            }
                            break;
                        case ServerPrepack.ExchangeConnector:
                            if (FindPrepackMatchingCurrentState() != ServerPrepack.ExchangeConnector)
                            {
                                Manager.Features.QuickSelect(typicalExchangeFeatures);
                            }
                            break;
                        case ServerPrepack.Custom:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // Passes true only for Custom, and is reached only when navigation was not
                    // cancelled.
                    SpecialCustomUpdate(selectedPrepack == ServerPrepack.Custom);
                }
            }
        }

        /// <summary>
        /// Custom resets to the uncertified typical set, matching the fresh-state default chosen in
        /// the constructor.
        /// </summary>
        protected override void OnResetCustom()
        {
            Manager.Features.QuickSelect(typicalServerUncertifiedFeatures);
        }

        /// <summary>
        /// Checks the controls in a fixed priority: server, web, connector, custom. If none is
        /// checked, selectedPrepack keeps its previous value. The checkbox only refines the server
        /// choice, so it is enabled just while radioServer is checked; its Checked value survives
        /// being disabled and takes effect again when the server radio is reselected.
        /// </summary>
        private void UpdatePrepack()
        {
            if (radioServer.Checked)
            {
                if (checkUncertified.Checked)
                {
                    selectedPrepack = ServerPrepack.TypicalServerUncertified;
                }
                else
                {
                    selectedPrepack = ServerPrepack.TypicalServer;
                }
            }
            else if (radioWebApps.Checked)
            {
                selectedPrepack = ServerPrepack.TypicalWebApps;
            }
            else if (radioExchange.Checked)
            {
                selectedPrepack = ServerPrepack.ExchangeConnector;
            }
            else if (radioCustom.Checked)
            {
                selectedPrepack = ServerPrepack.Custom;
            }
            checkUncertified.Enabled = radioServer.Checked;
        }

        /// <summary>
        /// CheckedChanged fires both when this radio becomes checked and when it becomes unchecked,
        /// so UpdatePrepack must work from the controls rather than the sender.
        /// </summary>
        private void radioServer_CheckedChanged(object sender, EventArgs e)
        {
            labelDescription.Text = serverDescription;
            UpdatePrepack();
        }

        /// <summary>
        /// Click fires even when the radio is already checked and CheckedChanged stays silent, so
        /// the description still updates on a repeat click.
        /// </summary>
        private void radioServer_Click(object sender, EventArgs e)
        {
            labelDescription.Text = serverDescription;
            UpdatePrepack();
        }

        private void checkUncertified_CheckedChanged(object sender, EventArgs e)
        {
            labelDescription.Text = uncertifiedDescription;
            UpdatePrepack();
        }

        private void radioWebApps_CheckedChanged(object sender, EventArgs e)
        {
            labelDescription.Text = webappsDescription;
            UpdatePrepack();
        }

        private void radioExchange_CheckedChanged(object sender, EventArgs e)
        {
            labelDescription.Text = exchangeDescription;
            UpdatePrepack();
        }

        private void radioCustom_CheckedChanged(object sender, EventArgs e)
        {
            labelDescription.Text = customDescription;
            UpdatePrepack();
        }

        /// <summary>
        /// A click on the box raises both CheckedChanged and Click; running UpdatePrepack twice
        /// gives the same result, since it only reads the controls.
        /// </summary>
        private void checkUncertified_Click(object sender, EventArgs e)
        {
            labelDescription.Text = uncertifiedDescription;
            UpdatePrepack();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// radioCustom and labelDescription are not declared here, so they belong to the base page;
        /// this method only moves radioCustom and wires its event. Each SetChildIndex(…, 0) call
        /// moves a control to the front, so checkUncertified ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            radioServer = new RadioButton();
            radioWebApps = new RadioButton();
            radioExchange = new RadioButton();
            checkUncertified = new CheckBox();
            SuspendLayout();
            // 
            // radioCustom
            // 
            radioCustom.Location = new Point(3, 187);
            radioCustom.TabIndex = 4;
            radioCustom.CheckedChanged += radioCustom_CheckedChanged;
            // 
            // radioServer
            // 
            radioServer.AutoSize = true;
            radioServer.Location = new Point(3, 3);
            radioServer.Name = "radioServer";
            radioServer.Size = new Size(138, 17);
            radioServer.TabIndex = 0;
            radioServer.TabStop = true;
            radioServer.Text = "Typical WelleTec Server";
            radioServer.UseVisualStyleBackColor = true;
            radioServer.CheckedChanged += radioServer_CheckedChanged;
            radioServer.Click += radioServer_Click;
            // 
            // radioWebApps
            // 
            radioWebApps.AutoSize = true;
            radioWebApps.Location = new Point(3, 68);
            radioWebApps.Name = "radioWebApps";
            radioWebApps.Size = new Size(119, 17);
            radioWebApps.TabIndex = 2;
            radioWebApps.TabStop = true;
            radioWebApps.Text = "Typical Web Server";
            radioWebApps.UseVisualStyleBackColor = true;
            radioWebApps.CheckedChanged += radioWebApps_CheckedChanged;
            // 
            // radioExchange
            // 
            radioExchange.AutoSize = true;
            radioExchange.Location = new Point(3, 127);
            radioExchange.Name = "radioExchange";
            radioExchange.Size = new Size(170, 17);
            radioExchange.TabIndex = 3;
            radioExchange.TabStop = true;
            radioExchange.Text = "WelleTec Exchange Connector";
            radioExchange.UseVisualStyleBackColor = true;
            radioExchange.CheckedChanged += radioExchange_CheckedChanged;
            // 
            // checkUncertified
            // 
            checkUncertified.AutoSize = true;
            checkUncertified.Location = new Point(23, 27);
            checkUncertified.Name = "checkUncertified";
            checkUncertified.Size = new Size(190, 17);
            checkUncertified.TabIndex = 1;
            checkUncertified.Text = "Include fax board and FOIP drivers";
            checkUncertified.UseVisualStyleBackColor = true;
            checkUncertified.CheckedChanged += checkUncertified_CheckedChanged;
            checkUncertified.Click += checkUncertified_Click;
            // 
            // FeaturePackServerPage
            // 
            Controls.Add(checkUncertified);
            Controls.Add(radioExchange);
            Controls.Add(radioWebApps);
            Controls.Add(radioServer);
            Name = "FeaturePackServerPage";
            Controls.SetChildIndex(radioServer, 0);
            Controls.SetChildIndex(radioCustom, 0);
            Controls.SetChildIndex(radioWebApps, 0);
            Controls.SetChildIndex(radioExchange, 0);
            Controls.SetChildIndex(checkUncertified, 0);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
