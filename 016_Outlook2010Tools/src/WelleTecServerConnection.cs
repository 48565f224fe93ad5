using System;
using System.Globalization;
using System.Windows.Forms;
using Fax.Localization;
using WelleTec.Api.Client;
using WelleTec.Api.Common;

namespace Outlook2010Tools
{
    /// <summary>
    /// Opens a WelleTec server connection from the user's stored settings as soon as it is
    /// constructed. Callers check IsConnected and MServerversion afterwards.
    /// </summary>
    public class WelleTecServerConnection
    {
        private bool _IsConnected;
        private bool _PromptForConfig;

        /// <summary>
        /// Zero when no server name is set or no version was read; CloseConnection also resets it
        /// to zero.
        /// </summary>
        public uint MServerversion;

        public bool UseNtAuthentication;

        public string LastErrorMessage;

        public readonly Server Server;

        /// <summary>
        /// Return true if connected to a server, false otherwise
        /// </summary>
        public bool IsConnected
        {
            get { return _IsConnected; }
        }

        /// <summary>
        /// Return true if configure was requested
        /// </summary>
        public bool PromptForConfig
        {
            get { return _PromptForConfig; }
        }

        public uint ServerVersion
        {
            get
            {
                return MServerversion;
            }
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Servername { get; set; }

        private CultureInfo OlCultureInfo { get; set; }

        public System.Collections.Hashtable RequiredFields
        {
            get
            {
                return this.Server.RequiredFields;
            }
        }

        /// <summary>
        /// Creates a dialog asking the user if they want to set their config options or not.
        /// </summary>
        public void AskAndSetConfigPrompt(string str)
        {
            string strQuestion = (string)new LocalizedString(this.GetType(), "AskUnableToConnect", "Unable to connect to WelleTec!\n\nWould you like to configure your connection options?");
            // The server's error text, when there is any, is appended below the question.
            if (str.Length > 0)
                strQuestion = strQuestion + "\n\n" + str;
            var res = MessageBox.Show(strQuestion, (string)new LocalizedString(GetType(), "DlgUnableToConnect", "Unable to connect to WelleTec!"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
            _PromptForConfig = (res == DialogResult.Yes);
        }

        public WelleTecServerConnection(bool ConfigPrompt, bool bSilent = false)
        {
            _IsConnected = false;
            _PromptForConfig = false;
            LastErrorMessage = "";
            //read settings from registry
            Servername = OutlookRegistryInfo.ReadRegistryKey("ServerName");
            Username = OutlookRegistryInfo.ReadRegistryKey("UserID");
            if (!string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UserPassword")))
                Password = RFApi32.strDecrypt(OutlookRegistryInfo.ReadRegistryKey("UserPassword"), RFApi32.GetEncryptionKey());
            else
                Password = "";
            // ReadRegistryKey never returns null, so Equals is safe here; anything other than "1"
            // means explicit credentials.
            UseNtAuthentication = OutlookRegistryInfo.ReadRegistryKey("UseNTAuth").Equals("1");

            // With no server name, Server stays null and IsConnected false; CloseConnection relies
            // on that flag before it touches Server.
            if (string.IsNullOrEmpty(Servername))
            {
                //no need to continue since this is blank atm.
                _IsConnected = false;
                MServerversion = 0;
                return;
            }

            // The connection always uses culture 1033 (US English), whatever the culture of the
            // client.
            var olCultureInfo = new CultureInfo(1033);
            var ci = new ConnectionInfo(Servername, olCultureInfo, UseNtAuthentication, Username, Password);

            //try to open the connection to the server.
            try
            {
                Server = new Server(ci);
                Server.OpenConnection(true);
                MServerversion = Server.UiServerVersion; // server version
                _IsConnected = true;
            }
            catch (Exception e)
            {
                // When the constructor throws, Server is still null and the version is 0; when
                // OpenConnection throws, the version reported by Server is kept so callers can
                // tell an old server from a failed login.
                MServerversion = (Server != null) ? Server.UiServerVersion : 0;
                LastErrorMessage = e.Message;
                if (ConfigPrompt && !bSilent)
                    AskAndSetConfigPrompt(LastErrorMessage);
                _IsConnected = false;
            }
        }
        /// <summary>
        /// The finalizer closes a connection that was left open. Callers should call
        /// CloseConnection themselves so they do not depend on garbage collection.
        /// </summary>
        ~WelleTecServerConnection()
        {
            CloseConnection();
        }

        /// <summary>
        /// Close Connection to welletec server, but only if one was connected
        /// </summary>
        public void CloseConnection()
        {
            if (!_IsConnected)
                return;
            Server.CloseConnection();
            _IsConnected = false;
            MServerversion = 0;
        }
    }
}
