/*
 * Finds image files under a fax image directory that no database record refers to, then deletes
 * them, re-creates fax jobs from them, or only logs them, depending on the mode. CleanUpOrphans
 * first loads the referenced filenames into a shared set and fixes a cutoff 24 hours back. It then
 * walks subdirectories whose relative path, with separators removed, is eight characters, and
 * after that the loose files in the root. CheckForOrphan tests each name against the shared set
 * and the cutoff, and RecoverFaxFile turns a group of files into a new fax through the RFApi32
 * calls. Logging goes through DumpDebug, which filters by level and emits periodic progress lines
 * keyed to a running file count.
 */
using Microsoft.Win32.SafeHandles;
using WelleTec.Api.Common;
using WelleTec.Api.Remoting;
using WelleTec.Tools.Database;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Globalization;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace WelleTec.DocTransport
{
    public static class Faxserver
    {
        /// <summary>
        /// Filenames referenced by the database, filled by CleanUpOrphans before any check. Lookups
        /// use the default string comparer, so they are exact and case-sensitive.
        /// </summary>
        private static HashSet<string> existingFileNames;
        /// <summary>
        /// Number of whole FileCheckLimit blocks of totalFiles already reported, so DumpDebug gives
        /// one periodic line per 10000 files.
        /// </summary>
        private static int lastReport;
        /// <summary>
        /// Cutoff set once per run; items written at or after it are not treated as orphans.
        /// </summary>
        private static DateTime moreThanDayOld;
        /// <summary>
        /// Running count of files seen: it rises by the file count of each examined subdirectory
        /// and by one per loose root file. It appears in log lines and drives periodic updates.
        /// </summary>
        private static int totalFiles;
        private const int FileCheckLimit = 10000;

        /// <summary>
        /// Method to cleanup or recover image files from a fax server
        /// </summary>
        /// <param name="strLog">Path to the log file for this run, passed in so that error can be logged if needed</param>
        /// <param name="strSharedGuid">Shared guid of the entire fax farm</param>
        /// <param name="imagedir">path to the image directory</param>
        /// <param name="mode">Type of cleanup to perform</param>
        /// <param name="maintLogLevel">How verbose to be in the log file</param>
        /// <param name="adoConnection">Database connection.  Empty will use local db connection</param>
        /// <param name="recoverUser">User to create new fax boj under</param>
        /// <param name="recoverRfServer">RfServer to create new fax object</param>
        /// <returns>Returns true if everything went smoothly, false if something went wrong.</returns>
        public static bool CleanUpOrphans(string strLog, string strSharedGuid, string imagedir, int mode, int maintLogLevel, string adoConnection = "", string recoverUser = "", string recoverRfServer = "")
        {
            // The log is truncated on open, shared for reading and writing so it can be followed
            // during the run, and flushed on every line. It is opened before the try, so a failure
            // here reaches the caller as an exception instead of a false return.
            var fOut = new StreamWriter(File.Open(strLog, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            using (fOut)
            {
                try
                {
                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Starting image orphan cleanup.", new[] { DateTime.Now.ToString(CultureInfo.InvariantCulture) });

                    var orphanCount = 0;

                    // A null or empty connection argument falls back to the connection string
                    // stored under the product registry key, with its password decrypted for the
                    // installed version.
                    var conn = adoConnection;
                    if (String.IsNullOrEmpty(conn))
                    {
                        RegistryUtil.Try32BitRead = true;
                        var regConn = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(String.Empty), "ADO SQLConnection", String.Empty);
                        CommonConnectionStringBuilder scsb = CommonConnectionStringBuilder.FromSqlConnectionString(regConn);
                        scsb.DecryptPassword(ProductInfo.Service.Production, ProductInfo.GetInstalledVersion(String.Empty));
                        conn = scsb.ToString();
                    }

                    existingFileNames = new HashSet<string>();


                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Querying database for a list of filenames.", new[] { DateTime.Now.ToString(CultureInfo.InvariantCulture) });
                    using (var conn32 = new SqlConnection(conn))
                    {
                        conn32.Open();
                        using (var commDirs = new SqlCommand())
                        {
                            // UNION merges the three sources and drops duplicates, and empty names
                            // are excluded. Only the Documents rows are limited to the shared
                            // GUID, and library rows count only when the lowest bit of Flags is
                            // set.
                            var sqlGuids = "SELECT FCSFile As Filenames from Documents WHERE Documents.FCSFile <> '' AND Documents.ServerGUID = @serverGuid UNION " +
                                           "SELECT BodyFilename from DocFiles WHERE BodyFilename <> '' UNION " +
                                           "SELECT [Filename] from LibraryDocuments WHERE [FileName] <> '' AND Flags & 0x01 = 1";
                            commDirs.Connection = conn32;
                            commDirs.CommandText = sqlGuids;
                            // A null shared GUID is sent as an empty string.
                            commDirs.Parameters.AddWithValue("@serverGuid", (object)strSharedGuid ?? String.Empty);
                            commDirs.CommandTimeout = 120;
                            using (var drGuids = commDirs.ExecuteReader())
                            {
                                while (drGuids.Read())
                                {
                                    existingFileNames.Add(drGuids[0].ToString());
                                }
                            }
                        }
                    }

                    // Files or directories written within the last 24 hours are skipped, whatever
                    // the database says.
                    moreThanDayOld = DateTime.Now - TimeSpan.FromHours(24);


                    //Now scan the directories
                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Querying filesystem for a list of filenames.", new[] { DateTime.Now.ToString(CultureInfo.InvariantCulture) });
                    var rootDir = new DirectoryInfo(imagedir);
                    // The whole tree is listed before anything is deleted, so deleting a directory
                    // does not disturb the enumeration.
                    var subDirs = rootDir.EnumerateDirectories("*", SearchOption.AllDirectories).ToList();
                    // Trimming a trailing backslash makes each substring start at the separator.
                    // For root C:\img and subdirectory C:\img\ab\cd\ef\gh, the remainder
                    // \ab\cd\ef\gh becomes abcdefgh once separators are removed.
                    var skipLen = rootDir.FullName.TrimEnd('\\').Length;
                    foreach (var subDir in subDirs)
                    {
                        var thisSubDir = subDir.FullName;
                        thisSubDir = thisSubDir.Substring(skipLen);
                        thisSubDir = thisSubDir.Replace(@"\", "");

                        // Only directories whose separator-free relative path is exactly eight
                        // characters are examined, and that string is the name looked up in the
                        // database set. Shallower parents and all other directories are ignored.
                        if (thisSubDir.Length != 8)
                            continue;

                        var subDirFiles = subDir.EnumerateFiles().ToList();
                        var subDirCount = subDirFiles.Count();
                        totalFiles += subDirCount;


                        // CheckForOrphan returns true for items to keep, so false means the
                        // directory is old and unreferenced.
                        if (!CheckForOrphan(maintLogLevel, thisSubDir, subDir.LastWriteTime, fOut))
                        {
                            // The orphan count is in files, not directories.
                            orphanCount += subDirCount;

                            // Mode 0 deletes, mode 2 recovers, and any other value only logs.
                            switch (mode)
                            {
                                case 0:
                                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Deleting {1}({2}), {3} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), thisSubDir, subDirCount, totalFiles });
                                    // Deletion is recursive; the directory list was taken in full
                                    // beforehand, and deleted children are skipped by the length check.
                                    subDir.Delete(true);
                                    break;
                                case 2:
                                    // All files of the directory go into one recovery call, and
                                    // the directory itself is left in place.
                                    RecoverFaxFile(recoverUser, recoverRfServer, subDirFiles);
                                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Recovering {1}, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), thisSubDir, totalFiles });
                                    break;
                                default:
                                    DumpDebug(fOut, 0, maintLogLevel, "{0} : {1}({2}) is orphaned, {3} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), thisSubDir, subDirCount, totalFiles });
                                    break;
                            }
                        }
                    }

                    //Now scan the root image filesystem for loose fcs files
                    var rootFiles = new Dictionary<string, List<FileInfo>>();
                    // Only files directly in the root are examined here. Each is checked by its
                    // name without extension, so ABC.001 and ABC.002 both look up ABC.
                    foreach (var fcsFile in rootDir.EnumerateFiles("*.*"))
                    {
                        totalFiles++;

                        var thisFile = Path.GetFileNameWithoutExtension(fcsFile.Name);
                        // The date is tested per file, so within one stem only the old files are
                        // grouped.
                        if (CheckForOrphan(maintLogLevel, thisFile, fcsFile.LastWriteTime, fOut))
                            continue;

                        List<FileInfo> dirFileList;
                        // Orphaned files are grouped by stem so that recovery makes one fax per
                        // stem. A list exists only once a file has been added to it, so
                        // fileList[0] is always present below.
                        if (!rootFiles.TryGetValue(thisFile, out dirFileList))
                        {
                            rootFiles[thisFile] = dirFileList = new List<FileInfo>();
                        }

                        orphanCount++;
                        dirFileList.Add(fcsFile);

                    }

                    foreach (var fileList in rootFiles.Values)
                    {
                        switch (mode)
                        {
                            case 0:
                                foreach (var fcsFile in fileList)
                                {
                                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Deleting {1}, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), fcsFile.Name, totalFiles });
                                    fcsFile.Delete();
                                }
                                break;
                            case 2:
                                RecoverFaxFile(recoverUser, recoverRfServer, fileList);
                                DumpDebug(fOut, 0, maintLogLevel, "{0} : Recovering {1}, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), fileList[0].Name, totalFiles });
                                break;
                            default:
                                foreach (var fcsFile in fileList)
                                {
                                    DumpDebug(fOut, 0, maintLogLevel, "{0} : {1} is orphaned, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), fcsFile.Name, totalFiles });
                                }

                                break;
                        }
                    }

                    // Plural suffixes follow each count; one orphan out of five files reads "1
                    // orphan out of 5 files".
                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Found {1} orphan{2} out of {3} file{4}.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), orphanCount, orphanCount == 1 ? "" : "s", totalFiles, totalFiles == 1 ? "" : "s" });
                    return true;
                }
                catch (Exception ex)
                {
                    DumpDebug(fOut, 0, maintLogLevel, "{0} : Unable to Orphan images due to error {1}, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), ex.Message, totalFiles });
                    return false;
                }
            }

        }

        /// <summary>
        /// Creates one new fax job from a group of orphaned files; an empty group does nothing. The
        /// first file's name without extension becomes the fax file name, and the file count
        /// becomes the page count, so three files give a three-page fax. The RFApi32 handle is
        /// opened for the given server and released when the using block ends.
        /// </summary>
        private static void RecoverFaxFile(string recoverUser, string recoverRfServer, List<FileInfo> orphanedFiles)
        {
            var count = orphanedFiles.Count;
            if (count == 0)
                return;
            var faxFileName = Path.GetFileNameWithoutExtension(orphanedFiles.First().Name);

            using (var tempRfApi32Handle = new TempRfApi32Handle(recoverRfServer))
            {
                RFApi32.FAXINFO_10 faxInfo = new RFApi32.FAXINFO_10();
                // RFaxInitFax3 fills faxInfo for the given user before the fields below override
                // it. Its result, like that of the save, is passed to RFApi32.ErrorToEx.
                RFApi32.ErrorToEx = RFApi32.RFaxInitFax3(tempRfApi32Handle.Handle, ref faxInfo, (Int16)SaveFaxType.FAXINFO_10_STRUCTURE,
                    (Int16)GCSType.FaxPcs, 0, recoverUser, "", "", (uint)ProcessLevel.LF_SOFTWARE_CLIENT, (uint)LogFaxFlags.TL_WELLETEC);

                faxInfo.faxfilename = faxFileName;
                faxInfo.from_name = "Recovered fax from file " + orphanedFiles.First().Name;
                faxInfo.numpages = (ushort)count;
                faxInfo.fax_status = RFApi32.FAXSTAT.FAX_NEW;
                faxInfo.fax_error_code = 0;
                faxInfo.fr_flags |= (uint)FaxFlags1.ADD_CHECKSUM;

                uint jobNumber;
                // The job number returned by the save is not used further.
                RFApi32.ErrorToEx = RFApi32.RFaxSaveFax4(tempRfApi32Handle.Handle, ref faxInfo, (Int16)SaveFaxType.FAXINFO_10_STRUCTURE, 0, out jobNumber, (ushort)FaxFilesType.SINGLE_FILE, 0, (ushort)FaxFileFormatTypes.WIN_TIF_RFW, 0);
            }
        }

        /// <summary>
        /// Returns true when the item must be kept: first when it was written at or after the
        /// cutoff, then when its name is in the database set. Skip reasons are logged at level 1.
        /// Because the date test comes first, a recent unreferenced item is reported as skipped by
        /// date.
        /// </summary>
        private static bool CheckForOrphan(int maintLogLevel, string dirName, DateTime lastWriteTime, TextWriter fOut)
        {
            if (lastWriteTime >= moreThanDayOld)
            {
                DumpDebug(fOut, 1, maintLogLevel, "{0} : Skipping {1}.* because of date stamp, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), dirName, totalFiles });
                return true;
            }

            if (existingFileNames.Contains(dirName))
            {
                DumpDebug(fOut, 1, maintLogLevel, "{0} : Skipping {1}.* as not orphaned, {2} files processed.", new object[] { DateTime.Now.ToString(CultureInfo.InvariantCulture), dirName, totalFiles });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Formats the message every time and writes it when its level is within maintLogLevel.
        /// Otherwise, and only when maintLogLevel is 0, it writes a periodic update while under 100
        /// files are counted in the first block, or when totalFiles enters a new 10000 block. With
        /// lastReport 1 and totalFiles 20005, 20005/10000 = 2 &gt; 1, so it prints and lastReport
        /// becomes 2.
        /// </summary>
        private static void DumpDebug(TextWriter fOut, int thisThingsLevel, int maintLogLevel, string format, params object[] varags)
        {
            var message = String.Format(format, varags);

            if (thisThingsLevel <= maintLogLevel)
            {
                fOut.WriteLine(message);
                return;
            }

            if (maintLogLevel == 0)   //Only usefull for the clean up orphans mode, otherwise nice to just not have this.
            {
                if ((lastReport == 0 && totalFiles < 100) || totalFiles / FileCheckLimit > lastReport)
                {
                    fOut.WriteLine("Periodic update: " + message);
                }
            }

            // Only suppressed messages advance lastReport; a message written directly returns
            // before this line.
            lastReport = totalFiles / FileCheckLimit;
        }
    }

}
