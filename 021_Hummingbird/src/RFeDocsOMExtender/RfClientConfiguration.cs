/*
 * Holds the fax client's program paths and the add-in's profile settings, and writes the settings
 * back with Save. The constructor first resets every property to its default, which is null or
 * "FAX" for the two type values. Load then overwrites whatever the registry provides.
 * NewProfileDoc and RFObjectFax each create their own instance, so each sees the registry as it
 * stood at that moment.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace RFeDocsOMExtender
{
    /// <summary>
    /// Reads the WelleTec client paths and the add-in's profile settings from the registry when it
    /// is created.
    /// </summary>
    internal class RfClientConfiguration
    {
        public RfClientConfiguration()
        {
            Clear();
            Load();
        }

        ~RfClientConfiguration()
        {
            Clear();
        }

        private void Clear()
        {
            FaxCtrlPath = null;
            FaxUtilPath = null;
            FormName = null;
            AppName = null;
            ReceivedFaxName = null;
            ReceivedFaxType = "FAX";
            SentFaxName = null;
            SentFaxType = "FAX";
        }

        private void Load()
        {
            var LongKeyForPrinterDriver = Registry.LocalMachine.OpenSubKey(@"Software\WelleTec Client\PrintDriver");
            var ShortKeyForPrinterDriver = Registry.CurrentUser.OpenSubKey(@"Software\WelleTec Client\PrintDriver");
            // Both PrintDriver keys, under HKLM and HKCU, must exist. If either is missing, all
            // settings keep the Clear defaults and FaxCtrlPath stays null.
            if (LongKeyForPrinterDriver == null || ShortKeyForPrinterDriver == null)
                return;
            // The HKCU value is read first and passed to the HKLM lookup as its default, so the
            // HKLM value wins when present. For example, HKCU "C:\F\faxctrl.exe" with no HKLM
            // value gives "C:\F\faxctrl.exe".
            FaxCtrlPath =
                Registry.GetValue(@"HKEY_CURRENT_USER\Software\WelleTec Client", "FaxCtrlCmd", "").ToString();
            FaxCtrlPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WelleTec Client", "FaxCtrlCmd",
                    FaxCtrlPath != null ? FaxCtrlPath.ToString(CultureInfo.InvariantCulture) : "")
                .ToString();

            // Any() on a string is true when it has at least one character. The utility path is
            // then Fuw32.exe beside the control program, e.g. "C:\F\Fuw32.exe".
            if (FaxCtrlPath.Any())
            {
                var FaxCtrlDirName = Path.GetDirectoryName(FaxCtrlPath);
                if (FaxCtrlDirName == null) throw new ArgumentNullException();
                FaxUtilPath = Path.Combine(FaxCtrlDirName, "Fuw32.exe");
            }

            // Profile settings are per user, and without this key they keep the Clear defaults. A
            // single missing value falls back to "" or "FAX".
            var keyRfDocsOMExtender = Registry.CurrentUser.OpenSubKey(@"Software\WelleTec Client\RFeDocsOMExtender");
            if (keyRfDocsOMExtender == null) return;
            FormName = keyRfDocsOMExtender.GetValue("Form", "").ToString();
            AppName = keyRfDocsOMExtender.GetValue("App", "").ToString();
            ReceivedFaxName = keyRfDocsOMExtender.GetValue("ReceivedFaxName", "").ToString();
            ReceivedFaxType = keyRfDocsOMExtender.GetValue("ReceivedFaxType", "FAX").ToString();
            SentFaxName = keyRfDocsOMExtender.GetValue("SentFaxName", "").ToString();
            SentFaxType = keyRfDocsOMExtender.GetValue("SentFaxType", "FAX").ToString();
        }

        public void Save()
        {
            // CreateSubKey opens the key or creates it, so Save also works on first use; all six
            // values are stored as strings.
            var myKey = Registry.CurrentUser.CreateSubKey(@"Software\WelleTec Client\RFeDocsOMExtender");
            if (myKey == null) return;
            myKey.SetValue("Form", FormName, RegistryValueKind.String);
            myKey.SetValue("App", AppName, RegistryValueKind.String);
            myKey.SetValue("ReceivedFaxName", ReceivedFaxName, RegistryValueKind.String);
            myKey.SetValue("ReceivedFaxType", ReceivedFaxType, RegistryValueKind.String);
            myKey.SetValue("SentFaxName", SentFaxName, RegistryValueKind.String);
            myKey.SetValue("SentFaxType", SentFaxType, RegistryValueKind.String);
        }

        internal string FaxCtrlPath { get; private set; }
        internal string FaxUtilPath { get; private set; }

        protected internal string FormName { get; set; }
        protected internal string AppName { get; set; }

        protected internal string ReceivedFaxName { get; set; }
        protected internal string ReceivedFaxType { get; set; }

        protected internal string SentFaxName { get; set; }
        protected internal string SentFaxType { get; set; }
    }
}
