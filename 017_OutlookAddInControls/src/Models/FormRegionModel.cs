/*
 * Builds the form region's model by opening one server connection and handing it to four
 * sub-models: addressing, sending options, cover sheet and advanced options. If construction
 * fails, the user may be shown a server configuration dialog; if they accept, construction is
 * retried once, and otherwise the connection is dropped. Saving or clearing defaults acts on all
 * four sub-models together, and a registry flag records whether defaults exist.
 */
using System;
using System.Security.Principal;

using WelleTec.Api.Client;

using Fax.Localization;
using Outlook2010Tools;

namespace OutlookAddInControls.Models
{
    public class FormRegionModel : Fax.XamlTools.ModelBase
    {
        WelleTecServerConnection currConnection;

        /// <summary>
        /// Shows the configuration dialog modally. Only an explicit OK (true) writes the settings
        /// and returns true; cancel or a closed dialog (false or null) returns false.
        /// </summary>
        bool ConfigureRFConnection()
        {
            ConfigureServerModel configModel = new ConfigureServerModel();
            var configForm = new ConfigureServer(configModel) { DataContext = configModel };
            var dialogueResult = configForm.ShowDialog();
            if (dialogueResult.HasValue && dialogueResult.Value)
            {
                configModel.Write();
                return true;
            }
            return false;
        }
        public FormRegionModel(object outlookItem)
        {
            try
            {
                currConnection = new WelleTecServerConnection(false, false);
                if (currConnection.UseNtAuthentication)
                {
                    currConnection.Username = new WindowsPrincipal(WindowsIdentity.GetCurrent()).Identity.Name.Split('\\')[1];
                }
                
                this.FaxAddressing = new FaxAddressingModel(outlookItem, currConnection);
                this.SendingOptions = new SendingOptionsModel(outlookItem, currConnection);
                this.CoverSheet = new CoverSheetModel(outlookItem, currConnection);
                this.AdvancedOptions = new AdvancedOptionsModel(outlookItem, currConnection);
                this.AdvancedOptions.SetParentObject(this);

            }
            catch (Exception)
            {
                // Any failure lands here, including one raised after some sub-models were already
                // set. Some or all sub-model properties may therefore stay null when the
                // constructor returns early.
                if (currConnection != null)
                    currConnection.AskAndSetConfigPrompt("");
                // The dialog is offered only when no connection could be created or the connection
                // asks to prompt for configuration; otherwise construction gives up.
                if (currConnection == null || currConnection.PromptForConfig)
                {
                    if (!ConfigureRFConnection())
                    {
                        currConnection = null;
                        return;
                    }
                    else
                    {
                        try
                        {
                            // This is the second and last attempt, using the newly written
                            // settings. A failure here ends construction without prompting again.
                            currConnection = new WelleTecServerConnection(false, false);
                            if (currConnection.UseNtAuthentication)
                            {
                                currConnection.Username = new WindowsPrincipal(WindowsIdentity.GetCurrent()).Identity.Name.Split('\\')[1];
                            }

                            this.FaxAddressing = new FaxAddressingModel(outlookItem, currConnection);
                            this.SendingOptions = new SendingOptionsModel(outlookItem, currConnection);
                            this.CoverSheet = new CoverSheetModel(outlookItem, currConnection);
                            this.AdvancedOptions = new AdvancedOptionsModel(outlookItem, currConnection);
                            this.AdvancedOptions.SetParentObject(this);

                        }
                        catch (Exception)
                        {
                            currConnection = null;
                            return;
                        }
                    }
                }
                else
                {
                    currConnection = null;
                    return;
                }
            }
        }
        

        public FaxAddressingModel FaxAddressing { get; protected set; }

        public void SaveAllDefaultSettings()
        {
            // Clearing first also removes the registry flag, so each sub-model starts empty before
            // it writes its current values. The flag is set to "1" only after all four saves
            // return.
            this.ResetAllDefaultSettings();

            this.FaxAddressing.SaveDefaultSettings();
            this.SendingOptions.SaveDefaultSettings();
            this.CoverSheet.SaveDefaultSettings();
            this.AdvancedOptions.SaveDefaultSettings();

            OutlookRegistryInfo.WriteRegistryKey("DefaultSettings", "1");
        }

        public void ResetAllDefaultSettings()
        {
            this.FaxAddressing.ClearDefaultSettings();
            this.SendingOptions.ClearDefaultSettings();
            this.CoverSheet.ClearDefaultSettings();
            this.AdvancedOptions.ClearDefaultSettings();

            OutlookRegistryInfo.WriteRegistryKey("DefaultSettings", null);
        }

        public SendingOptionsModel SendingOptions { get; protected set; }

        public CoverSheetModel CoverSheet { get; protected set; }

        public AdvancedOptionsModel AdvancedOptions { get; protected set; }

        public int SelectedTabIndex { get; set; }

        public override bool IsValid
        {
            // Only sending options and cover sheet decide validity; addressing and advanced
            // options are not consulted.
            get { return this.SendingOptions.IsValid && this.CoverSheet.IsValid; }
        }
    }
}
