using System;
using System.Linq;
using System.IO;
using Fax.Storage;

namespace WelleTec.DocTransport
{
    /// <summary>
    /// Implement IDtSmtpSettings, contains settings for
    /// smtp connect interface.
    /// </summary>
    public class DtSmtpSettings : IDtSmtpSettings
    {
        /// <summary>
        /// Invalid Port
        /// </summary>
        public const int InvalidPort = -1;

        /// <summary>
        /// Unified Messaging Directory
        /// </summary>
        public string UmFaxDirectory;

        /// <summary>
        /// Smtp Server (Exchange Server)
        /// </summary>
        public string SmtpServer;

        /// <summary>
        /// Smtp User
        /// </summary>
        public string SmtpUser;

        /// <summary>
        /// Smtp Password
        /// </summary>
        public string SmtpPassword;

        /// <summary>
        /// Smtp Domain
        /// </summary>
        public string SmtpDomain;

        /// <summary>
        /// Smtp Port
        /// </summary>
        public int SmtpPort;

        /// <summary>
        /// Smtp SSL
        /// </summary>
        public bool Smtpssl;

        //Smtp secure password so setup program can
        //tell when it is safe to decrypt.  Otherwise
        //'decrypting' a plain text password would cause
        //the connector to crash.
        public bool Smtpps;

        /// <summary>
        /// Update password flag
        /// </summary>
        private bool updatePassword;

        /// <summary>
        /// Default c'tor
        /// </summary>
        public DtSmtpSettings()
        {
            // Defaults are used only when no settings file exists, as in GetSmtpDialogSettings;
            // Load reads everything from the file.
            UmFaxDirectory = "C:\\Program Files\\WelleTec\\DocTransport\\UnifiedMessaging";
            SmtpServer = "UnifiedMessageExchangeServer";
            SmtpUser = "ValidSmtpAccount";
            SmtpPassword = "SamplePassword";
            SmtpDomain = "ExchangeServerDomain";
            // -1 marks the port as unset.
            SmtpPort = InvalidPort;
            Smtpssl = false;
            // False means SmtpPassword holds plain text, and the connector will encrypt and
            // re-save it on start.
            Smtpps = false;
            updatePassword = false;
        }

        /// <summary>
        /// Set Unified Messages Directory
        /// </summary>
        /// <param name="path"></param>
        public void SetUnifiedMessageDirectory(string path)
        {
            UmFaxDirectory = path;
        }

        /// <summary>
        /// Set Smtp Server (Exchange Server)
        /// </summary>
        /// <param name="server"></param>
        public void SetSmtpServer(string server)
        {
            SmtpServer = server;
        }

        /// <summary>
        /// Set Smtp User
        /// </summary>
        /// <param name="user"></param>
        public void SetSmtpUser(string user)
        {
            SmtpUser = user;
        }

        /// <summary>
        /// Set Smtp Password
        /// </summary>
        /// <param name="password"></param>
        public void SetSmtpPassword(string password)
        {
            // The field always holds ciphertext after this call; updatePassword tells SaveXml to
            // write it rather than restore the value on disk.
            SmtpPassword = DtSmtpConnector.Encrypt(password);
            updatePassword = true;
        }

        /// <summary>
        /// Set Smtp Domain
        /// </summary>
        /// <param name="domain"></param>
        public void SetSmtpDomain(string domain)
        {
            SmtpDomain = domain;
        }

        /// <summary>
        /// Set Smtp Post Simple boolean, whether
        /// configure directory is sending the Smtp Password
        /// encrypted.  
        /// </summary>
        /// <param name="postsimple"></param>
        public void SetSmtpPs(bool postsimple)
        {
            Smtpps = postsimple;
        }

        /// <summary>
        /// Save the Settings
        /// </summary>
        public void SaveSettings()
        {
            //Used in SMTP Connector to re-save psw as encrypted.
            //Used in SMTP setup to save the settings and smtp credentials
            SaveXml("SmtpSettings.xml");
        }

        /// <summary>
        /// Used by SMTP Directory Config to populate setup settings
        /// </summary>
        /// <param name="basepath"></param>
        /// <param name="server"></param>
        /// <param name="domain"></param>
        /// <param name="user"></param>
        public void GetSmtpDialogSettings(string basepath, ref string server, ref string domain, ref string user)
        {
            var provider = new XmlStorageProvider();
            // The file name is always SmtpSettings.xml under basepath, matching the name Load and
            // SaveSettings use relative to the working directory.
            var fileName = string.Format(@"{0}\SmtpSettings.xml", basepath);
            provider.Uri = fileName;
         
            DtSmtpSettings smtpSettings = new DtSmtpSettings();
            // With no file the defaults from the constructor are returned.
            if(File.Exists(fileName))
             smtpSettings = provider.Load<DtSmtpSettings>();
            
            domain = smtpSettings.SmtpDomain;
            server = smtpSettings.SmtpServer;
            user = smtpSettings.SmtpUser;
        }

        /// <summary>
        /// Used by Smtp Config [Directory] to save setting, will be used by
        /// smtp Connector Process [settings.xml]
        /// </summary>
        /// <param name="basepath"></param>
        public void Save(string basepath)
        {
            var fileName = string.Format(@"{0}\SmtpSettings.xml", basepath);
            SaveXml(fileName);
        }

        /// <summary>
         /// Save to xml (settings file)
         /// </summary>
         /// <param name="uri"></param>
         private void SaveXml(string uri)
         {
             var provider = new XmlStorageProvider() { Uri = uri };
             // When no new password was set, the password on disk is reloaded and kept, so a
             // load-modify-save never replaces the stored ciphertext. This branch needs the file
             // to already exist.
             if (updatePassword)
             {
                 //write password with encryption
                 provider.Save(this);
                 // Returning here skips the reset below, so updatePassword stays true after a
                 // password save.
                 return;
             }
             else
             {
                 //write settings leaving the password as it was
                 //when load, modify, save (without changing password)
                 //want to keep same password.
                 DtSmtpSettings settings = provider.Load<DtSmtpSettings>();
                 // The in-memory password is overwritten with the one on disk, so later reads of
                 // this object see the file's value.
                 SmtpPassword = settings.SmtpPassword;
                 provider.Save(this);
             }
             updatePassword = false;
         }

         /// <summary>
        /// Load settings from file, called by smtpconnector to get own settings
        /// </summary>
        /// <returns></returns>
        public static DtSmtpSettings Load()
        {
            // The relative path resolves against the process working directory.
            var provider = new XmlStorageProvider() { Uri = "SmtpSettings.xml" };
            return provider.Load<DtSmtpSettings>();
        }
    }
}
