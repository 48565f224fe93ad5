/*
 * Loads WelleTec server connection settings from the registry, lets them be edited through text
 * property wrappers, and saves them back with Write. The constructor reads the server name, user
 * id, NT-auth flag and stored password into one ConfigurationOptions instance, decrypting the
 * password only when one is stored. Each wrapper is built with a getter and a setter lambda over
 * that instance. The NT-auth flag is a string, "1" for on and "0" for off. While it is on, the
 * user id is filled with the current Windows account name and the password is blanked, and
 * _bClearUserId records this so that switching off can remove the name again.
 */
using System;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Windows;
using Fax.Localization;
using Fax.XamlTools;
using Outlook2010Tools;
using WelleTec.Api.Common;


namespace OutlookAddInControls.Models
{
    public class ConfigureServerModel : ModelBase
    {
        /// <summary>
        /// Shared by the property wrappers and Write, with values kept in their registry text form.
        /// </summary>
        protected class ConfigurationOptions
        {
            public string ConfiguredServer { get; set; }
            public string ConfiguredUser { get; set; }
            public string ConfiguredPassword { get; set; }
            public string ConfiguredAuthorization { get; set; }
        }

        readonly StandardTextProperty RFServerProperty;
        readonly StandardTextProperty RFUserIDProperty;
        readonly StandardTextProperty RFPasswordProperty;
        readonly StandardTextProperty RFUseNtAuthenticationProperty;
        ConfigurationOptions UserOptions;
        /// <summary>
        /// True while UserID holds the automatically filled Windows account name.
        /// IsUseNTAuthUnChecked checks it to decide whether to blank the id when NT auth is turned
        /// off.
        /// </summary>
        bool _bClearUserId;
        public ConfigureServerModel()
        {
            Title = new LocalizedString(GetType(), "ConfigureServerTitle", "Configure WelleTec Server");

            UserOptions = new ConfigurationOptions();

            //Get the registry info
            UserOptions.ConfiguredAuthorization = OutlookRegistryInfo.ReadRegistryKey("UseNTAuth") ?? string.Empty;
            // A missing or empty stored password gives an empty string, and no decrypt call is
            // made.
            if (!string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UserPassword")))
            {
                UserOptions.ConfiguredPassword = RFApi32.strDecrypt(OutlookRegistryInfo.ReadRegistryKey("UserPassword"), RFApi32.GetEncryptionKey());
            }
            else
            {
                UserOptions.ConfiguredPassword = string.Empty;
            }
            UserOptions.ConfiguredServer = OutlookRegistryInfo.ReadRegistryKey("ServerName") ?? string.Empty;
            UserOptions.ConfiguredUser = OutlookRegistryInfo.ReadRegistryKey("UserID") ?? string.Empty;

            // The server and user id wrappers start disabled, and the password and NT-auth
            // wrappers get no initial settings here.
            RFServerProperty = new StandardTextProperty(this, () => WelleTecServer, () => UserOptions.ConfiguredServer, value => UserOptions.ConfiguredServer = value, new LocalizedString(GetType(), "ServerName", "WelleTec Server Name")) { IsEnabled = false};
            RFUserIDProperty = new StandardTextProperty(this, () => UserID, () => UserOptions.ConfiguredUser, value => UserOptions.ConfiguredUser = value, new LocalizedString(GetType(), "UserID", "WelleTec UserID")) { IsEnabled = false };
            RFPasswordProperty = new StandardTextProperty(this, () => UserPassword, () => UserOptions.ConfiguredPassword, value => UserOptions.ConfiguredPassword = value, new LocalizedString(GetType(), "Password", "WelleTec Password")) {  };
            RFUseNtAuthenticationProperty = new StandardTextProperty(this, () => UseNtAuthentication, () => UserOptions.ConfiguredAuthorization, value => UserOptions.ConfiguredAuthorization = value, new LocalizedString(GetType(), "UseNTAuth", "Use NT Authentication")) {  };
            // An empty flag means no setting was stored. In that case NT auth becomes the default,
            // the Windows user name is filled in, and change notices are raised for both the
            // checked and unchecked properties.
            if (UserOptions.ConfiguredAuthorization == string.Empty)
            {
                UserOptions.ConfiguredAuthorization = "1";
                // Takes the part of the Windows identity name after the backslash, so CORP\jdoe
                // gives jdoe.
                UserOptions.ConfiguredUser = WindowsIdentity.GetCurrent().Name.Split('\\')[1];
                UserOptions.ConfiguredPassword = "";
                _bClearUserId = true;
                UseNtAuthentication = "1";
                DoPropertyChanged(() => IsUseNTAuthChecked);
                DoPropertyChanged(() => IsUseNTAuthUnChecked);
            }
            else if (UserOptions.ConfiguredAuthorization == "1")
            {
                // A stored flag of "1" also replaces any stored user id with the Windows name and
                // drops the password.
                UserOptions.ConfiguredUser = WindowsIdentity.GetCurrent().Name.Split('\\')[1];
                UserOptions.ConfiguredPassword = "";
                _bClearUserId = true;
            }
            else
            {
                // Any other stored value, such as "0", keeps the stored user id and password.
                _bClearUserId = false;
            }

            // The server and user id must each hold at least one character.
            RFServerProperty.MinimumLength = 1;
            RFUserIDProperty.MinimumLength = 1;

            RFServerProperty.IsRequired = true;
            RFUserIDProperty.IsRequired = true;

            // Ties each bold/normal weight property to the IsRequired flag of its wrapper.
            RegisterPropertyDependency(() => RFServerRequiredWeight, () => RFServerProperty.IsRequired);
            RegisterPropertyDependency(() => RFUserIDRequiredWeight, () => RFUserIDProperty.IsRequired);
        }
      
        /// <summary>
        /// Gets or sets the welletec server.
        /// </summary>
        /// <value>The welletec server.</value>
        public string WelleTecServer
        {
            get
            {
                return RFServerProperty.Value;
            }
            set
            {
                RFServerProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        /// <value>The user ID.</value>
        public string UserID
        {
            get
            {
                return RFUserIDProperty.Value;
            }
            set
            {
                RFUserIDProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        /// <value>The user password.</value>
        public string UserPassword
        {
            get
            {
                return RFPasswordProperty.Value;
            }
            set
            {
                RFPasswordProperty.Value = value;
            }
        }
        public string UseNtAuthentication
        {
            get
            {
                return RFUseNtAuthenticationProperty.Value;
            }
            set
            {
                RFUseNtAuthenticationProperty.Value = value;
            }
        }

        public bool IsUseNTAuthChecked
        {
            get
            {
                if (UseNtAuthentication == "1")
                {
                    return true;
                }

                return false;
            }
            set
            {
                // Maps the boolean onto "1" or "0", then notifies IsUseNTAuthUnChecked so the view
                // reads that getter again, which is where UserID is refilled or cleared.
                if (value)
                {
                    UseNtAuthentication = "1";
                }
                else
                {
                    UseNtAuthentication = "0";
                }
                DoPropertyChanged(() => IsUseNTAuthUnChecked);

            }
        }

        public bool IsUseNTAuthUnChecked
        {
            get
            {
                // Reading this getter changes state. With NT auth off it clears an auto-filled id
                // once, and with any other value it refills the Windows name.
                if (UseNtAuthentication == "0")
                {
                    if (_bClearUserId)
                    {
                        // The comparison ignores case and clears only the auto-filled name, so an
                        // id the user typed is kept. The flag is reset either way, so later reads
                        // leave the id alone.
                        if (UserID.ToUpper() == WindowsIdentity.GetCurrent().Name.Split('\\')[1].ToUpper())
                        {
                            UserID = "";
                            UserPassword = "";
                        }
                        _bClearUserId = false;
                    }
                    return true;
                }
                // Any value other than "0", including "1", puts the Windows account name back,
                // blanks the password and sets the flag for the next switch-off.
                UserID = WindowsIdentity.GetCurrent().Name.Split('\\')[1];
                UserPassword = "";
                _bClearUserId = true;
                return false;
            }
            set
            {
                if (value)
                {
                    UseNtAuthentication = "0";
                }
                else
                {
                    UseNtAuthentication = "1";
                }
            }
        }

        /// <summary>
        /// Gets the server weight.
        /// </summary>
        /// <value>The server weight.</value>
        public FontWeight RFServerRequiredWeight
        {
            get
            {
                // Bold marks a required field.
                if (RFServerProperty.IsRequired)
                {
                    return FontWeights.Bold;
                }

                return FontWeights.Normal;
            }
        }

        /// <summary>
        /// Gets the user ID weight.
        /// </summary>
        /// <value>The user ID weight.</value>
        public FontWeight RFUserIDRequiredWeight
        {
            get
            {
                if (RFUserIDProperty.IsRequired)
                {
                    return FontWeights.Bold;
                }

                return FontWeights.Normal;
            }
        }



        /// <summary>
        /// Writes the configured settings to the system registry.
        /// </summary>
        public void Write()
        {
            //Write Settings to Registry
            OutlookRegistryInfo.WriteRegistryKey("ServerName", UserOptions.ConfiguredServer);
            // An empty flag is saved as "0", the non-NT setting.
            if (UserOptions.ConfiguredAuthorization.Equals(string.Empty))
            {
                UserOptions.ConfiguredAuthorization = "0";
            }
            OutlookRegistryInfo.WriteRegistryKey("UseNTAuth", UserOptions.ConfiguredAuthorization);
            // The user id and encrypted password are stored only in non-NT mode. Otherwise both
            // are overwritten with empty values, and the empty password still goes through
            // strEncrypt.
            if (UserOptions.ConfiguredAuthorization == "0")
            {
                OutlookRegistryInfo.WriteRegistryKey("UserID", UserOptions.ConfiguredUser);
                OutlookRegistryInfo.WriteRegistryKey("UserPassword", RFApi32.strEncrypt(UserOptions.ConfiguredPassword, RFApi32.GetEncryptionKey()));
            }
            else
            {
                OutlookRegistryInfo.WriteRegistryKey("UserID", "");
                OutlookRegistryInfo.WriteRegistryKey("UserPassword", RFApi32.strEncrypt("", RFApi32.GetEncryptionKey()));
            }
        }
    }
}
