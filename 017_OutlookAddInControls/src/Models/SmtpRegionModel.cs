namespace OutlookAddInControls.Models
{
    using System;
    using Fax.XamlTools;
    using Outlook2010Tools;

    /// <summary>
    /// Model SMTP reqion.
    /// </summary>
    public class SmtpRegionModel : ModelBase
    {
        /// <summary>
        /// current rf connection
        /// </summary>
        private WelleTecServerConnection currConnection;

        /// <summary>
        /// Configures the rf connection.
        /// </summary>
        /// <returns>Configured or not.</returns>
        private bool ConfigureRFConnection()
        {
            var serverModel = new ConfigureServerModel();
            var configServerDialog = new ConfigureServer(serverModel) { DataContext = serverModel };
            var result = configServerDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so a dialog closed without an explicit result
            // counts the same as Cancel and leaves the settings unchanged.
            if (result.HasValue && result.Value)
            {
                // The settings are saved before returning true so that the retried connection in
                // the constructor reads the new server configuration.
                serverModel.Write();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpRegionModel"/> class.
        /// </summary>
        /// <param name="outlookItem">Source outlook item.</param>
        public SmtpRegionModel(object outlookItem)
        {
            // Any failure to connect or to build the addressing model sends the constructor into
            // the configuration path instead of ending construction.
            try
            {
                this.currConnection = new WelleTecServerConnection(false, false);
                this.SmtpAddressing = new SmtpAddressingModel(outlookItem, this.currConnection);
            }
            catch (Exception)
            {
                if (this.currConnection != null)
                {
                    this.currConnection.AskAndSetConfigPrompt(string.Empty);
                }

                // The user is asked to configure the server when no connection could be made or when
                // the connection asks for it; otherwise the panel is left with no connection.
                if (this.currConnection == null || this.currConnection.PromptForConfig)
                {
                // bring up dialog for config
                if (!this.ConfigureRFConnection())
                    {
                        this.currConnection = null;
                    }
                    else
                    {
                        // There is only one retry after configuration. A second failure leaves the
                        // connection null rather than prompting again.
                        try
                        {
                            this.currConnection = new WelleTecServerConnection(false, false);
                            this.SmtpAddressing = new SmtpAddressingModel(outlookItem, this.currConnection);
                        }
                        catch (Exception)
                        {
                            this.currConnection = null;
                        }
                    }
                }
                else
                {
                  this.currConnection = null;
                }
            }
        }

        /// <summary>
        /// Gets the SMTP addressing.
        /// </summary>
        /// <value>The SMTP addressing.</value>
        public SmtpAddressingModel SmtpAddressing
        {
            get;
            // The setter is protected, so only this class or a subclass can replace the addressing
            // model.
            protected set;
        }

        /// <summary>
        /// Gets or sets the index of the selected tab.
        /// </summary>
        /// <value>The index of the selected tab.</value>
        public int SelectedTabIndex { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public override bool IsValid
        {
            get { return this.SmtpAddressing != null && this.SmtpAddressing.IsValid; }
        }
    }
}
