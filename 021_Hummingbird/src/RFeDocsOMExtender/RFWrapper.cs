/*
 * Connects a document management client to fax operations: sending a fax built from document
 * profiles, starting an external fax utility to import faxes, showing a form for profile defaults,
 * importing a file as a new profile, and reporting whether document management can be used. The
 * static constructor runs once before the class is first used. It sets up logging, registers the
 * product info provider and standard services, and sets the thread culture from a per-user
 * language setting. The three static fields hold one shared session connection. ConnectSessionToDM
 * creates it on first call and reuses it afterwards, and ConfigureProfileDefaults, ImportFile and
 * IsDMSupported all go through it. Most public operations catch every exception, log it as
 * critical and show a localized error box instead of passing it to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;
using Hummingbird.DM.Extensions.Interop.DECore;
using Hummingbird.DM.Extensions.Interop.VHELPER;
using Fax.Diagnostics;
using Fax.Applications;
using Fax.Localization;
using Fax.Configuration;
using Fax.StandardServices;
using System.Globalization;
using System.Threading;
using Fax.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using ProductInfo = WelleTec.Tools.Configuration.ProductInfo;

namespace RFeDocsOMExtender
{
    /// --- CLASS RFWrapper ---

    public class RFWrapper : IRFWrapper
    {
        /// <summary>
        /// The browser, session and VB browser are created and connected together; a non-null
        /// rfbcBrowser marks the connection as already made.
        /// </summary>
        private static RFBCBrowser rfbcBrowser;
        private static BCSession rfBcSession;
        private static VBBrowser vbBrowser;
        /// <summary>
        /// Caption of every error message box this class shows.
        /// </summary>
        private readonly LocalizedString errorTitle = new LocalizedString(typeof(RFWrapper), "GeneralErrorTitle", "WelleTec DM Extender Error");

        private static readonly Log log;

        /// <summary>
        /// Component flag of the document management connector in the installed components.
        /// </summary>
        private const int DocumentManagementConnector = 536870912;

        /// <summary>
        /// Runs once per AppDomain before the first use of RFWrapper, so the culture settings below
        /// apply only to the thread that triggers it.
        /// </summary>
        static RFWrapper()
        {
            log = new Log("eDocs Wrapper", "eDocs Wrapper diagnostics");
            Guid g = new Guid("{96FCCCFF-AC83-4806-A288-F38108CE1AE8}");
            MsiProductInfoProvider provider = new MsiProductInfoProvider { UpgradeCode = g };
            string installPath = provider.Info.InstallFolder;
            ApplicationServices.Register<IProductInfoProvider>(provider);

            StandardServicesHelper.RegisterStandardServices();
            StandardServicesHelper.RegisterEventLogListener("%ProductName% eDocs Connector", 0);

            // If the key or its Language value is missing, or the name matches no branch below,
            // the thread culture is left unchanged; matching ignores case, so "german" selects
            // "de".
            RegistryKey currentLangKey = Registry.CurrentUser.OpenSubKey(@"Software\WelleTec Client");

            if (currentLangKey != null)
            {
                string value = (string)currentLangKey.GetValue("Language");

                if (value != null)
                {
                    if (value.Equals("Chinese", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //simplified Chinese.
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-hans");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-hans");
                    }
                    else if (value.Equals("English", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    }
                    else if (value.Equals("French", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                    }
                    else if (value.Equals("French-Canadian", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-ca");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-ca");
                    }
                    else if (value.Equals("German", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("de");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                    }
                    else if (value.Equals("Italian", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("it");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("it");
                    }
                    else if (value.Equals("Japanese", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("ja");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
                    }
                    else if (value.Equals("Portuguese", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR");
                    }
                    else if (value.Equals("Spanish", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("es");
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");
                    }
                }
            }
        }

        public void SendFax(IDocProfiles profiles)
        {
            try
            {
                    // The null check sits inside the try, so a null argument ends in the logged
                    // error box rather than an exception reaching the caller.
                    if(profiles == null)
                        throw new ArgumentNullException("profiles");

                    RFObjectFax fax = new RFObjectFax(profiles);
                    fax.Send();
            }
            catch (Exception e)
            {
                LocalizedString text = new LocalizedString(GetType(), "SendFax.Error", "Error creating fax object: {0}");

                log.Error(LogLevel.Critical, text, e);

                MessageBox.Show(string.Format(text, ExceptionFormatter.FormatUser(e)), errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void ImportFax()
        {
            try
            {
                RfClientConfiguration clientconfig = new RfClientConfiguration();
                ProcessStartInfo processInfo;

                processInfo = new ProcessStartInfo();
                processInfo.CreateNoWindow = false;
                processInfo.UseShellExecute = false;
                // The executable comes from the client configuration, and its folder becomes the
                // working directory; for example, C:\Fax\FaxUtil.exe runs in C:\Fax.
                processInfo.FileName = clientconfig.FaxUtilPath;
                processInfo.Arguments = "-edocsImportFax";

                string faxUtilPath = Path.GetDirectoryName(clientconfig.FaxUtilPath);
                // GetDirectoryName returns null for a root path or null input; the throw sends
                // that case to the error box below.
                if (faxUtilPath == null) throw new ArgumentNullException();
                processInfo.WorkingDirectory = faxUtilPath;

                // The process handle is disposed right after the start, so this method does not
                // wait for the utility to finish.
                using (Process proc = Process.Start(processInfo))
                {
                }
            }
            catch (Exception e)
            {
                LocalizedString text = new LocalizedString(GetType(), "ImportFax.Error", "Error importing fax: {0}");

                log.Error(LogLevel.Critical, text, e);

                MessageBox.Show(string.Format(text, ExceptionFormatter.FormatUser(e)), errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void ConfigureProfileDefaults()
        {
            // The session must be connected before the form opens; unlike the other operations,
            // exceptions here are not caught and reach the caller.
            ConnectSessionToDM();
                
            ConfigureFaxForm fax = new ConfigureFaxForm();
            fax.TopMost = true;
            // ShowDialog blocks until the form closes, and TopMost keeps it above other windows.
            fax.ShowDialog();
        }

        private static void ConnectSessionToDM()
        {
            // This guard makes the connection one-time, so repeated calls from different
            // operations reuse the same session objects.
            if (rfbcBrowser != null)
                return;

            rfbcBrowser = new RFBCBrowser();
            rfBcSession = new BCSessionClass();
            vbBrowser = new VBBrowserClass();
            vbBrowser.ConnectToSession(rfBcSession, rfbcBrowser);
        }

        public bool ImportFile(string serverName, string filePath, int faxType)
        {
            bool success = true; ;

            try
            {
                ConnectSessionToDM();

                NewProfileDoc doc = new NewProfileDoc(filePath, serverName);
                // The integer is cast straight to the enum with no range check, so a number with
                // no named value is passed on as it is.
                doc.FaxType = (NewProfileDoc.FaxDocType)faxType;
                doc.DoForm();
            }
            catch (Exception e)
            {
                LocalizedString text = new LocalizedString(GetType(), "ImportFile.Error", "Error importing file: {0}");

                log.Error(LogLevel.Critical, text, e);

                MessageBox.Show(string.Format(text, ExceptionFormatter.FormatUser(e)), errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Success turns false only when an exception was caught; otherwise it stays true.
                success = false;                
            }

            return success;
        }

        public bool IsDMSupported()
        {
            try
            {
                // Does the user have the document management connection?
                ProductInfo.WelleTecComponents components = ProductInfo.QueryInstalledComponents(Environment.MachineName);
                // A bitwise AND tests the connector flag inside the installed-components bitmask,
                // and any nonzero result means the component is present.
                bool userHasComponent = ((DocumentManagementConnector & (int)components) != 0) ? true : false;
                if (!userHasComponent)
                    return false;

                // Connecting is part of the check: if it throws, the catch reports the document
                // management system as unsupported.
                ConnectSessionToDM();

                return true;
            }
            catch (Exception)
            {
                // Any failure, whether in the component query or in the connection, returns false
                // silently, without a log entry or a message box.
                return false;
            }
        }
    }
}
