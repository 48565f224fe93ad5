/*
 * Creates a new document profile in the current library for a fax file. If the user accepts the
 * profile dialog, the file is stored as that profile's current version. The constructor starts the
 * document-management COM application and caches its current library. DoForm then fills the
 * profile's columns from an RfClientConfiguration, which reads the registry when the field is
 * initialized, and from FaxType. Callers must set FaxType before DoForm to get the received-fax
 * name and type, since it otherwise stays SentFax.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;
using System.IO;
using System.Windows.Forms;
using Fax.Localization;
using Application = Hummingbird.DM.Extensions.Interop.DOCSObjects.Application;

namespace RFeDocsOMExtender
{
    internal class NewProfileDoc
    {
        public NewProfileDoc(string fileToImport, string serverName)
        {
            this.serverName = serverName;
            this.fileToImport = fileToImport;
            dmApp = (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("1CF0DE77-8CAE-11D1-82A2-0060083F9B01")));
            currentLibrary = dmApp.CurrentLibrary;
        }

        public void DoForm()
        {
            // An empty or null form name shows an error box and returns before CreateProfile is
            // called.
            if (string.IsNullOrEmpty(myConfig.FormName))
            {
                MessageBox.Show(
                    new LocalizedString(GetType(), "DoForm.MissingFormName.Message",
                        "Please specify a Form for the document profile."),
                    new LocalizedString(GetType(), "DoForm.MissingFormName.Caption", "Create Profile"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            newProfile = currentLibrary.CreateProfile(myConfig.FormName);

            // we trip through the app list figuring out the correct app id to assign
            // if we don't find the default app, reset to empty (the app name will set when the profile is saved).
            if (fileToImport == null)
            {
                throw new ArgumentNullException();
            }

            var extension = Path.GetExtension(fileToImport);

            if (extension == null) throw new ArgumentNullException();
            // GetExtension keeps the leading dot, e.g. ".TIF" for "scan.TIF", so it is trimmed to
            // "TIF" before comparing with each application's DefaultExtension.
            extension = extension.TrimStart(Convert.ToChar("."));
            var apps = dmApp.CurrentLibrary.AppInformation;
            var id = myConfig.AppName;
            // A configured AppName skips the search entirely. Otherwise the 1-based collection is
            // scanned and the loop stops at the first case-insensitive match, so "TIF" matches
            // "tif". With no match, id stays as the configured empty or null value.
            for (int i = 1; string.IsNullOrEmpty(id) && i <= apps.Count; i++)
            {
                if (string.Compare(extension, apps[i].DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    id = apps[i].ID;
                }
            }

            newProfile.Columns["APP_ID"].Value = id;
            newProfile.Columns["AUTHOR_ID"].Value = currentLibrary.UserName;
            newProfile.Columns["DOCNAME"].Value = FaxType == FaxDocType.ReceivedFax
                ? myConfig.ReceivedFaxName
                : myConfig.SentFaxName;
            newProfile.Columns["TYPE_ID"].Value = FaxType == FaxDocType.ReceivedFax
                ? myConfig.ReceivedFaxType
                : myConfig.SentFaxType;

            // A non-zero result from the profile dialog is taken as acceptance; any other result
            // skips saving and only releases the profile.
            var pvar = newProfile.ShowProfile(1);
            if (pvar != 0)
            {
                newProfile.Save(0);
                newProfile.AddUserDefinedActivity(string.Format("Imported fax from WelleTec Server: {0}", serverName));

                var v = newProfile.CurrentVersion;
                // If the version cannot be locked, the method returns at once and the fax file
                // stays at its original path.
                if (!v.LockVersionForEdit(0)) return;
                // After the move nothing remains at fileToImport; the file sits at the version's
                // path, and UploadFile sends it from there before the lock is released.
                File.Move(fileToImport, v.FilePath);
                v.UploadFile(null);
                v.UnlockVersion(0);
            }
            newProfile.ReleaseDoc();
        }

        public enum FaxDocType
        {
            SentFax,
            ReceivedFax,
        }

        public FaxDocType FaxType { get; set; }

        public string DocName { get; set; }

        public string TypeName { get; set; }
        private readonly RfClientConfiguration myConfig = new RfClientConfiguration();
        private readonly IApplication dmApp;
        private IProfile newProfile;
        private readonly ILibrary currentLibrary;
        private readonly string fileToImport;
        private readonly string serverName;
    }
}
