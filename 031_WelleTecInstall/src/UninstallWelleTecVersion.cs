/*
 * Clears the Windows Installer and uninstall registration, Start menu shortcuts and, for old
 * builds, leftover files of a previously installed product version, working directly on the
 * registry and file system. UninstallWelleTec chooses one of two fixed sets of product codes by
 * version and calls the private helpers in sequence. Registry paths are either opened as .NET
 * RegistryKey objects or passed as strings in the \HKLM\... or \HKCR\... form that RegistryUtil
 * takes. Several helpers convert between these two forms.
 */
using System;
using System.IO;
using Microsoft.Win32;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools;
using System.Collections.Generic;
using System.Linq;


namespace WelleTec.Install
{
    public static class UninstallWelleTecVersion
    {
        /// <summary>
        /// Removes registry entries, shortcuts and legacy files left behind by an old WelleTec version.
        /// </summary>
        /// <param name="VersionToUnistall"></param>
        public static void UninstallWelleTec(Version VersionToUnistall)
        {
            Version version93 = new Version(9, 3, 0, 0);
            if (VersionToUnistall < version93)
            {
                // Remove the product uninstall key
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{37EAD3B6-15F3-4292-AA85-41CADD54E964}");

                // Remove any uninstall entries that reference the product
                UninstallWelleTecVersion.DeleteRegValueContaining(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", @"{37EAD3B6-15F3-4292-AA85-41CADD54E964}");

                // Remove the features 
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Features\6B3DAE733F512924AA5814ACDD459E46");
                
                // Remove the product information 
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Products\6B3DAE733F512924AA5814ACDD459E46");

                //
                // SHORTCUTS
                //
                UninstallWelleTecVersion.DeleteShortCuts();

                //
                // DELETE LEGACY FILES THAT WERE INSTALLED BUT ARE NO LONGER USED
                //
                UninstallWelleTecVersion.DeleteLegacyFiles();
            }
            else
            {
                //  --> LOCAL MSI PACKAGE
                UninstallWelleTecVersion.DeleteLocalPackageForProduct("6FCDBAB4AAF9E6B49AED1DA5E78A003D");

                //
                //  --> COMPONENTS
                UninstallWelleTecVersion.DeleteComponentsForProduct("6FCDBAB4AAF9E6B49AED1DA5E78A003D", false);

                // Remove the product uninstall key
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{4BABDCF6-9FAA-4B6E-A9DE-D15A7EA800D3}");

                // Remove any uninstall entries that reference the product
                UninstallWelleTecVersion.DeleteRegValueContaining(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", @"{4BABDCF6-9FAA-4B6E-A9DE-D15A7EA800D3}");

                // Remove the features 
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Features\6FCDBAB4AAF9E6B49AED1DA5E78A003D");

                // Remove the product information 
                UninstallWelleTecVersion.DeleteRegKeyAdvanced(Registry.ClassesRoot, @"Installer\Products\6FCDBAB4AAF9E6B49AED1DA5E78A003D");

                //
                // SHORTCUTS
                //
                UninstallWelleTecVersion.DeleteShortCuts();
            }
        }

        //--------------------------------------------------------------------------------------------
        static void DeleteRegValueContaining(Microsoft.Win32.RegistryKey RegKeyRoot, string RegKey, string RegValue)
        {
            // Opens the parent writable because matching child keys are deleted through it. A
            // missing parent ends the method without doing anything.
            Microsoft.Win32.RegistryKey key = RegKeyRoot;
            key = key.OpenSubKey(RegKey, true);

            if (key == null)
                return;

            // GetSubKeyNames returns an array, so deleting a child during the loop does not
            // disturb the enumeration.
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(subKeyName, true))
                {
                    if (subKey == null)
                        continue;

                    foreach (string subValueName in subKey.GetValueNames())
                    {
                        // Compares each value's text for exact equality, not as a substring, so a
                        // value that holds the code with surrounding text is kept. The first match
                        // deletes the whole child tree, and the break stops reading values of the
                        // key just deleted.
                        if (subKey.GetValue(subValueName).ToString() == RegValue)
                        {
                            key.DeleteSubKeyTree(subKeyName);
                            break;
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------------------
        //
        // Delete the cached installer package and its registry entry for a product
        //
        // ARGS:    string ProductCode = Compressed GUID of Product with local package
        //
        static void DeleteLocalPackageForProduct(string ProductCode)
        {
            // For the product code passed in, this yields the Installer\UserData\S-1-5-18\Products
            // key for that code, whose InstallProperties subkey holds the LocalPackage path.
            string registryInstallerKey = @"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer";
            string registryInstallerUserDataKey = registryInstallerKey + @"\UserData\S-1-5-18\Products\" + ProductCode;
            string registryInstallerUserDataKeyProperties = registryInstallerUserDataKey + @"\InstallProperties";

            string LocalPackageLoc = "";

            if (RegistryUtil.Exists(registryInstallerUserDataKey))
                LocalPackageLoc = RegistryUtil.GetValue<string>(registryInstallerUserDataKeyProperties, "LocalPackage", "");
            else
            {
                // When the UserData product key is absent, the key to remove becomes the
                // LocalPackages entry for the product instead.
                registryInstallerUserDataKey = registryInstallerKey + @"\LocalPackages\" + ProductCode;

                if (RegistryUtil.Exists(System.IO.Path.Combine(registryInstallerKey, registryInstallerUserDataKey)))
                    LocalPackageLoc = RegistryUtil.GetValue<string>(registryInstallerUserDataKeyProperties, "S-1-5-18", "");
            }

            // If no path was found, the location stays empty and File.Exists returns false, so
            // only the registry key below is removed.
            if (System.IO.File.Exists(LocalPackageLoc))
            {
                System.IO.File.Delete(LocalPackageLoc);
            }

            // Removes whichever key was chosen above: the UserData product key or the
            // LocalPackages entry.
            RegistryUtil.Delete(registryInstallerUserDataKey);
        }

        //--------------------------------------------------------------------------------------------
        //
        // Look up the installer components registered for a product
        //
        //  ARGS:  
        //          string ProductCode = Compressed GUID of Product that has the components
        //

        static void DeleteComponentsForProduct(string ProductCode, bool DeleteFiles)
        {
            //
            // Step 1 = Find the components that belong to the Guid.....
            //

            string strSub = "";

            // Looks for the component list in two places, trying Installer\Components first. When
            // neither exists, strSub stays empty and the scan below runs over the Installer key's
            // own subkeys.
            if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Components"))
                strSub = @"\Components";
            else if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components"))
                strSub = @"\UserData\S-1-5-18\Components";
            
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            key = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer" + strSub);

            if (key != null)
            {
                //Let's go through the list to find subkeys with the Compressed Guid
                //   * The guid for each product will be there from each subkeys
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(subKeyName))
                    {

                        if (subKey != null)
                        {
                            // Rewrites the .NET key name into the form RegistryUtil takes, so
                            // HKEY_LOCAL_MACHINE\SOFTWARE\... becomes \HKLM\SOFTWARE\.... Subkeys
                            // without a value named after the product are then skipped.
                            string regKey = ("\\" + subKey.Name).Replace("HKEY_LOCAL_MACHINE", "HKLM");

                            if (!RegistryUtil.Exists(regKey, ProductCode))
                                //no components found, next subkey
                                continue;
                        }

                        //we found components, now let's go through the registry list to get the values
                        //   * If there is only one element and it's the product code, the subkey belongs to the product alone.
                        //   * there might be multiple products in the a subkey.
                        bool DeleteEntireSubKey = false;

                        string valueHighItemPathName = "";

                        if (subKey != null)
                        {
                            // The flag ends true only when the subkey holds exactly one value and
                            // that value is named after the product. The first value that breaks
                            // this clears the flag and ends the scan.
                            foreach (string subValueName in subKey.GetValueNames())
                            {
                                valueHighItemPathName = subKey.GetValue(subValueName).ToString();

                                if ((subValueName == ProductCode) && (subKey.ValueCount == 1))
                                    DeleteEntireSubKey = true;
                                else
                                {
                                    DeleteEntireSubKey = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------------------

        static void DeleteRegKeyAdvanced(Microsoft.Win32.RegistryKey RegKeyRoot, string RegKey)
        {
            // Opened read-only just to test that the key exists and to get its full name.
            Microsoft.Win32.RegistryKey key = RegKeyRoot;
            key = key.OpenSubKey(RegKey);

            if (key != null)
            {
                // Shortens the hive name for RegistryUtil, so
                // HKEY_CLASSES_ROOT\Installer\Products\X becomes \HKCR\Installer\Products\X. Keys
                // under any other hive keep their long name.
                string strKey = @"\" + key.Name;

                if (strKey.Contains("HKEY_LOCAL_MACHINE"))
                    strKey = strKey.Replace("HKEY_LOCAL_MACHINE", "HKLM");
                else if (strKey.Contains("HKEY_CLASSES_ROOT"))
                    strKey = strKey.Replace("HKEY_CLASSES_ROOT", "HKCR");

                RegistryUtil.Delete(strKey);
            }

        }


        //--------------------------------------------------------------------------------------------

        static void DeleteShortCuts()
        {
            // Searches both the current user's and the all-users Start menu program folders.
            DeleteShortCuts(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            DeleteShortCuts(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
        }

        //--------------------------------------------------------------------------------------------
        static void DeleteShortCuts(string baseFolder)
        {
            // Only these exact file names directly in the base folder are removed. Subfolders are
            // not searched, and absent files are skipped.
            string[] files = {"WelleTec Enterprise Fax Manager.lnk",
                              "WelleTec FaxUtil.lnk", "WelleTec system tray icon.lnk", 
                              "SecureDocs Config.lnk", "AutoReply Config.lnk", "AutoReply Setup Wizard.lnk"};

            foreach (string s in files)
            {
                
                string fullover = System.IO.Path.Combine(baseFolder, s);
                if (File.Exists(fullover))
                    File.Delete(fullover);
            }
        }

        //used in case the installer could not completely remove all the legacy files

        static void DeleteLegacyFiles()
        {
            //files to delete
            List<string> filestoDelete = new List<string>();

            // Each legacy path is resolved against the folder ProductInfo returns for an empty
            // argument, and each file is deleted only if it exists.
            string strWelleTecFolder = ProductInfo.GetBaseFolder(string.Empty);

            filestoDelete.Add(Path.Combine(strWelleTecFolder, @"WebApps\WebUtil\bin\Infragistics.WebUI.Shared.v2.1.dll"));
            filestoDelete.Add(Path.Combine(strWelleTecFolder, @"DocTransport\Transports\DocPlus.dll"));
            filestoDelete.Add(Path.Combine(strWelleTecFolder, @"DocTransport\Transports\Interop.StarshipTrooper.dll"));
            filestoDelete.Add(Path.Combine(strWelleTecFolder, @"DocTransport\Transports\RFTRans_DocPlus.dll"));

            foreach (string fl in filestoDelete)
            {
                if (File.Exists(fl))
                    File.Delete(fl);
            }
            
        }
    }
}
