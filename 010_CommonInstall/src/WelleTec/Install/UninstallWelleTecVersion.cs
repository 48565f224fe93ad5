using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace WelleTec.Install
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class UninstallWelleTecVersion
    {

        [System.Runtime.InteropServices.ComVisible(false)]
        public static void UninstallWelleTec(System.Version VersionToUnistall)
        {
            System.Version versionDividing = new System.Version("9.3.0.0");

            if (VersionToUnistall < versionDividing)
            {
                DeleteRegKeyAdvanced(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{37EAD3B6-15F3-4292-AA85-41CADD54E964}");
                // Catches uninstall entries that reference the product by value rather than by key
                // name.
                DeleteRegValueContaining(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", "{37EAD3B6-15F3-4292-AA85-41CADD54E964}");

                DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Features\6B3DAE733F512924AA5814ACDD459E46");
                DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Products\6B3DAE733F512924AA5814ACDD459E46");

                DeleteShortCuts();
                DeleteLegacyFiles();
            }
            else
            {
                // Uses the same code that names the HKCR Installer keys deleted below.
                DeleteLocalPackageForProduct("6FCDBAB4AAF9E6B49AED1DA5E78A003D");
                DeleteComponentsForProduct("6FCDBAB4AAF9E6B49AED1DA5E78A003D", false);

                DeleteRegKeyAdvanced(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{4BABDCF6-9FAA-4B6E-A9DE-D15A7EA800D3}");
                DeleteRegValueContaining(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", "{4BABDCF6-9FAA-4B6E-A9DE-D15A7EA800D3}");

                DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Features\6FCDBAB4AAF9E6B49AED1DA5E78A003D");
                DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Products\6FCDBAB4AAF9E6B49AED1DA5E78A003D");
                DeleteShortCuts();
            }

        }

        /// <summary>
        /// Deletes, under RegKey, every subkey that has a value whose text equals RegValue exactly.
        /// The parent is opened writable because DeleteSubKeyTree needs write access to it, and a
        /// missing parent means nothing happens.
        /// </summary>
        private static void DeleteRegValueContaining(RegistryKey RegKeyRoot, string RegKey, string RegValue)
        {
            RegistryKey rootUninstall = RegKeyRoot;
            rootUninstall = rootUninstall.OpenSubKey(RegKey, true);
            if (rootUninstall == null)
            {
                return;
            }
            string[] subkeys = rootUninstall.GetSubKeyNames();        
            foreach (string subkey in subkeys)
            {
                using (RegistryKey rk = rootUninstall.OpenSubKey(subkey, true))
                {
                    if (rk != null)
                    {
                        string[] valueNames = rk.GetValueNames();
                        foreach (string valueName in valueNames)
                        {
                            // Case-sensitive comparison on each value's string form; after a match
                            // the whole subkey tree is removed and break stops reading its other
                            // values.
                            if (rk.GetValue(valueName).ToString() == RegValue)
                            {
                                rootUninstall.DeleteSubKeyTree(subkey);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the cached installer package recorded for the product and the key that recorded
        /// it. It first reads LocalPackage under the LocalSystem (S-1-5-18) UserData
        /// InstallProperties key, and otherwise reads a value named S-1-5-18 from the product's
        /// LocalPackages key.
        /// </summary>
        private static void DeleteLocalPackageForProduct(string ProductCode)
        {
            const string WindowsInstallerRegistryKey = @"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer";
            string installationFileRegKey = WindowsInstallerRegistryKey + @"\UserData\S-1-5-18\Products\" + ProductCode;
            string installationInfoRegKey = installationFileRegKey + @"\InstallProperties";              

            string installationFile = "";
                         
            if ( RegistryUtil.Exists(installationFileRegKey))
            {
                installationFile = RegistryUtil.GetValue<string>(installationInfoRegKey, "LocalPackage","");                             
            }
            else
            {
                installationFileRegKey = WindowsInstallerRegistryKey + @"\LocalPackages\" + ProductCode;
              
                 if (RegistryUtil.Exists(Path.Combine(WindowsInstallerRegistryKey, installationFileRegKey)))
                {
                    installationFile = RegistryUtil.GetValue<string>(installationFileRegKey, "S-1-5-18", "");                                 
                }                
            }
        
            // The file is deleted only if present on disk; the key chosen above is removed either
            // way.
            if (File.Exists(installationFile))
            {
                File.Delete(installationFile);
            }
            // After the else branch this is the LocalPackages entry; otherwise it is the whole
            // UserData product key.
            RegistryUtil.Delete(installationFileRegKey);
        }

        /// <summary>
        /// Walks the Windows Installer component registrations looking for entries that reference
        /// ProductCode.
        /// </summary>
        private static void DeleteComponentsForProduct(string ProductCode, bool DeleteFiles)
        {
            string subregKey = "";
           
            // Prefers the Components key directly under Installer and falls back to the
            // LocalSystem UserData one; if neither exists, no suffix is added and the Installer
            // key itself is opened.
            if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Components"))
            {
                subregKey = @"\Components";
                         
            }
            else if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components"))
            {
                subregKey = @"\UserData\S-1-5-18\Components";               
            }

            RegistryKey rk = Registry.LocalMachine;           
            rk = rk.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer" + subregKey);
                        
            if (rk != null)
            {
                string[] subkeys = rk.GetSubKeyNames();

                foreach (string key in subkeys)
                {          
                    using (RegistryKey componentRk = rk.OpenSubKey(key))
                    {
                        // The component key name is rewritten to RegistryUtil's form, e.g.
                        // HKEY_LOCAL_MACHINE\SOFTWARE\...\Components\ABC becomes
                        // \HKLM\SOFTWARE\...\Components\ABC. Components for which
                        // RegistryUtil.Exists with ProductCode is false are skipped.
                        if (componentRk != null && !RegistryUtil.Exists(@"\" + componentRk.Name.Replace("HKEY_LOCAL_MACHINE", "HKLM"), ProductCode))
                        {
                            continue;
                        }

                        bool canDeleteComponent = false;
                        string path = "";

                        if (componentRk != null)
                        {
                            string[] valueNames = componentRk.GetValueNames();
                            foreach (string valueName in valueNames)
                            {                              
                                path = componentRk.GetValue(valueName).ToString();
                                
                                if (valueName == ProductCode && componentRk.ValueCount == 1)
                                {
                                    canDeleteComponent = true;
                                }
                                else
                                {
                                    canDeleteComponent = false;
                                    break;
                                }
                            }

                        }

                        if (path.IndexOf('?') == 1)
                        {
                            path.Replace('?',':');
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes RegKey under RegKeyRoot through RegistryUtil if it exists. The key is opened
        /// only to test for it and read its full name, which is shortened for RegistryUtil:
        /// HKEY_CLASSES_ROOT\Installer\Products\X becomes \HKCR\Installer\Products\X. Other roots
        /// keep their long name.
        /// </summary>
        private static void DeleteRegKeyAdvanced(RegistryKey RegKeyRoot, string RegKey)
        {
            RegistryKey rootUninstall = RegKeyRoot;
            rootUninstall = rootUninstall.OpenSubKey(RegKey);
            if (rootUninstall != null)
            {
                string s = @"\" + rootUninstall.Name;
                if (s.Contains("HKEY_LOCAL_MACHINE"))
                {
                    s = s.Replace("HKEY_LOCAL_MACHINE","HKLM");
                }
                else
                    if (s.Contains("HKEY_CLASSES_ROOT"))
                {
                    s = s.Replace("HKEY_CLASSES_ROOT","HKCR");
                }
                RegistryUtil.Delete(s);
            }
        }

        /// <summary>
        /// Covers both the current user's and the all-users Start menu Programs folders.
        /// </summary>
        private static void DeleteShortCuts()
        {
            DeleteShortCuts(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            DeleteShortCuts(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
        }

        /// <summary>
        /// Only the fixed names directly in baseFolder are removed; shortcuts in subfolders are
        /// left alone.
        /// </summary>
        private static void DeleteShortCuts(string baseFolder)
        {
            string[] shortcutFilenames = new []
                                             {
                                                 "WelleTec Enterprise Fax Manager.lnk",
                                                 "WelleTec FaxUtil.lnk",
                                                 "WelleTec system tray icon.lnk",
                                                 "SecureDocs Config.lnk",
                                                 "AutoReply Config.lnk",
                                                 "AutoReply Setup Wizard.lnk",
                                             };
            foreach (string shortcutFilename in shortcutFilenames)
            {
                string shortcutPathname = System.IO.Path.Combine(baseFolder, shortcutFilename);
                if (File.Exists(shortcutPathname))
                {
                    File.Delete(shortcutPathname);
                }
            }
        }

        /// <summary>
        /// Deletes four component files under the product base folder, each only if present; called
        /// only for versions older than 9.3.0.0.
        /// </summary>
        private static void DeleteLegacyFiles()
        {
            string baseFolder = ProductInfo.GetBaseFolder("");
            List<string> pathsThatNoLongerExist = new List<string>();
            pathsThatNoLongerExist.Add(System.IO.Path.Combine(baseFolder, @"WebApps\WebUtil\bin\Infragistics.WebUI.Shared.v2.1.dll"));
            pathsThatNoLongerExist.Add(System.IO.Path.Combine(baseFolder, @"DocTransport\Transports\DocPlus.dll"));
            pathsThatNoLongerExist.Add(System.IO.Path.Combine(baseFolder, @"DocTransport\Transports\Interop.StarshipTrooper.dll"));
            pathsThatNoLongerExist.Add(System.IO.Path.Combine(baseFolder, @"DocTransport\Transports\RFTRans_DocPlus.dll"));

            foreach (string pathname in pathsThatNoLongerExist)
            {
                if (File.Exists(pathname))
                {
                    File.Delete(pathname);
                }

            }
        }
    
    }
}
