/*
 * Checks whether the current user on this machine can reach a server's registry, its share folder
 * and its logical folders. Each step is recorded as a ServerAccessMessage instead of stopping at
 * the first failure. CheckRequirements reads the Requirements flags and runs the matching private
 * checks into one collection; DemandRequirements turns any error in that collection into a
 * ServerAccessException. File system checks write, read and delete a temporary test file, and each
 * later step is recorded as a skipped error when the step it depends on failed. Invalid share flag
 * combinations throw InvalidOperationException instead of producing messages.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Configuration;

namespace WelleTec.Tools.Validation
{
    public class ServerAccessValidator
    {
        public ServerAccessValidator( string serverName )
        {
            this.serverName = serverName;
        }

        public string ServerName
        {
            get { return this.serverName; }
        }

        /// <summary>
        /// A flags value. The default of zero makes CheckRequirements run no checks and return an
        /// empty collection.
        /// </summary>
        public ServerAccessRequirements Requirements
        {
            get { return this.requirements; }
            set { this.requirements = value;  }
        }

        /// <summary>
        /// Runs the checks in a fixed order (registry, share, image folder, outgoing folder), all
        /// adding to one new collection. RegistryWriteAccess | ShareWriteAccess | ShareDeleteAccess
        /// checks registry read and write, then share write and delete, but not share read.
        /// </summary>
        public ServerAccessMessageCollection CheckRequirements()
        {
            ServerAccessMessageCollection messages = new ServerAccessMessageCollection();

            bool requiresRegistryRead = ((requirements & ServerAccessRequirements.RegistryReadAccess) != 0);
            bool requiresRegistryWrite = ((requirements & ServerAccessRequirements.RegistryWriteAccess) != 0);

            // A write requirement also triggers the read check, because CheckRegistryAccess
            // attempts the write only after a successful read.
            if ( requiresRegistryRead || requiresRegistryWrite )
            {
                CheckRegistryAccess( serverName, requiresRegistryWrite, messages );
            }

            bool requiresShareRead = ((requirements & ServerAccessRequirements.ShareReadAccess) != 0);
            bool requiresShareWrite = ((requirements & ServerAccessRequirements.ShareWriteAccess) != 0);
            bool requiresShareDelete = ((requirements & ServerAccessRequirements.ShareDeleteAccess) != 0);

            // Share read and share delete each require share write. These throws happen after the
            // registry check has run, so its collected messages are discarded.
            if ( requiresShareRead && !requiresShareWrite )
            {
                throw new InvalidOperationException( "ShareReadAccess requires ShareWriteAccess." );
            }

            if ( requiresShareDelete && !requiresShareWrite )
            {
                throw new InvalidOperationException( "ShareDeleteAccess requires ShareWriteAccess." );
            }

            // Share write is not passed on because CheckPathAccess always tests write once the
            // share folder is visible. Read and delete are tested only when their flags are set.
            if ( requiresShareRead || requiresShareWrite || requiresShareDelete )
            {
                CheckShareAccess( serverName, requiresShareRead, requiresShareDelete, messages );
            }

            // Any bit shared with ImageAllAccess triggers the full write, read and delete test of
            // the image folder; the outgoing folder below works the same way.
            if ( (requirements & ServerAccessRequirements.ImageAllAccess) != 0 )
            {
                CheckLogicalFolderAccess( serverName, ProductInfo.LogicalFolder.Image, messages );
            }

            if ( (requirements & ServerAccessRequirements.OutgoingAllAccess) != 0 )
            {
                CheckLogicalFolderAccess( serverName, ProductInfo.LogicalFolder.Outgoing, messages );
            }

            return messages;
        }

        /// <summary>
        /// Tests write, read and delete on any given path, independent of Requirements and without
        /// the share folder check.
        /// </summary>
        public ServerAccessMessageCollection CheckRemoteImagePath( string imagePath )
        {
            ServerAccessMessageCollection messages = new ServerAccessMessageCollection();
            
            //--Check Destination Path
            CheckPathAccess( imagePath, messages, true, true );
            
            return messages;
        }
        
        public void DemandRequirements()
        {
            // A thrown exception carries the localized default message and a copy of every
            // message, successes included.
            ServerAccessMessageCollection messages = CheckRequirements();
            if ( messages.ContainsErrors )
            {
                throw new ServerAccessException( messages );
            }
        }


        // Requirement Checks
        private static void CheckRegistryAccess( string serverName, bool requiresWriteAccess, ICollection<ServerAccessMessage> messages )
        {
            // Since MakeRemotePath correctly identifies the local machine when
            // serverName is '.' or the current machine name, we don't need to make
            // a data connection to know if registry access is possible.

            // HKLM, SOFTWARE, WelleTec, Install
            string installPath = RegistryUtil.MakeRemotePath( serverName, @"\HKLM\SOFTWARE\WelleTec\Install" );

            // RFServerName
            string pathValue = "RFServerName";

            // Don't use actual value read from registry; we just need to know
            // if the Read worked and if the operation was a success.
            string value = string.Empty;
            
            // In the event the read fails, we need to know that for the write.
            bool readSuccess = false;
            
            try
            {
                // A non-empty value counts as read success; an empty result is recorded as an
                // error with the missing-value text; any exception becomes an error naming the
                // machine, domain and user. Only the first case lets the write test run.
                value = RegistryUtil.GetValue<string>( installPath, pathValue, string.Empty );
                if ( !string.IsNullOrEmpty( value ) )
                {
                    readSuccess = true;  // Safe to attempt write, later.

                    string message = loc.Get( "RegistryReadVerified", "Read access to WelleTec registry on server '{0}' verified." );
                    message = string.Format( message, serverName );
                    messages.Add( new ServerAccessMessage( message, false ) );
                }
                else
                {
                    string message = loc.Get( "RegistryReadMissingValue", "Read access to WelleTec registry on server '{0}' verified but an expected value was not found; check that the WelleTec server is correctly installed." );
                    message = string.Format( message, serverName );
                    messages.Add( new ServerAccessMessage( message, true ) );
                }
            }
            catch ( Exception e )
            {
                string message = loc.Get( "RegistryReadFailed", "No read access to WelleTec registry on server '{0}' from machine {1} as user {2}\\{3}: {4}" );
                message = string.Format( message, serverName, Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }

            // Don't bother attempting to write until the Read works.
            if ( requiresWriteAccess )
            {
                if ( readSuccess )
                {
                    try
                    {
                        // Writes back the value just read, so a successful test leaves the
                        // registry as it was.
                        RegistryUtil.SetValue( installPath, pathValue, value );

                        string message = loc.Get( "RegistryWriteVerified", "Write access to WelleTec registry on server '{0}' verified." );
                        message = string.Format( message, serverName );
                        messages.Add( new ServerAccessMessage( message, false ) );
                    }
                    catch ( Exception e )
                    {
                        string message = loc.Get( "RegistryWriteFailed", "No write access to WelleTec registry on server '{0}' from machine {1} as user {2}\\{3}: {4}" );
                        message = string.Format( message, serverName, Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                        messages.Add( new ServerAccessMessage( message, true ) );
                    }
                }
                else
                {
                    string message = loc.Get( "RegistryWriteSkipped", "Write access to WelleTec registry could not be verified due to a previous error." );
                    messages.Add( new ServerAccessMessage( message, true ) );
                }
            }
        }

        /// <summary>
        /// The share path is built from the server name, e.g. "fax01" gives \\fax01\WelleTec.
        /// Access is checked only when the folder is visible. Otherwise a single skipped error is
        /// added.
        /// </summary>
        private static void CheckShareAccess( string serverName, bool requiresReadAccess, bool requiresDeleteAccess, ICollection<ServerAccessMessage> messages )
        {
            string share = string.Format( @"\\{0}\WelleTec", serverName );

            if ( CheckShareFolderExists( share, messages ) )
            {
                CheckPathAccess( share, messages, requiresReadAccess, requiresDeleteAccess );
            }
            else
            {
                string message = loc.Get( "PathAccessSkipped", "Access to {0} could not be verified due to a previous error." );
                messages.Add( new ServerAccessMessage( string.Format( message, share ), true ) );
            }
        }
        
        /// <summary>
        /// Resolves the folder through ProductInfo with Minimal relativity, then runs the full
        /// write, read and delete test; no share folder check comes first.
        /// </summary>
        private static void CheckLogicalFolderAccess( string serverName, ProductInfo.LogicalFolder logicalFolder, ICollection<ServerAccessMessage> messages )
        {
            // Get Path
            string path = ProductInfo.GetLogicalFolder( serverName, logicalFolder, ProductInfo.FolderRelativity.Minimal );

            // Check access
            CheckPathAccess( path, messages, true, true );
        }
            

        // Utility Functions
        private static void CheckPathAccess( string path, ICollection<ServerAccessMessage> messages, bool requiresReadAccess, bool requiresDeleteAccess )
        {
            // A missing path does not end the method, so a skipped-step error is still recorded
            // for write and for each required read or delete check.
            bool pathExists = CheckPathExists( path, messages );

            bool writeSuccess = false;
            // Combines the machine name and the current tick count, as in "PC1_<ticks>.tmp", so
            // checks from different machines or at different moments use different files.
            string testFileName = string.Format( "{0}_{1}.tmp", Environment.MachineName, DateTime.Now.Ticks );
            testFileName = Path.Combine( path, testFileName );

            bool shouldDeleteFile = false;
            
            try
            {
                if ( pathExists )
                {
                    writeSuccess = CheckPathWriteAccess( testFileName, messages );
                    // Set before the write's outcome is known, so the finally block still attempts
                    // cleanup if the write left a file behind.
                    shouldDeleteFile = true;
                }
                else
                {
                    string message = loc.Get( "PathWriteSkipped", "Write access to {0} could not be verified due to a previous error." );
                    messages.Add( new ServerAccessMessage( string.Format( message, path ), true ) );
                }
                
                // Read and delete act on the test file, so both depend on a successful write.
                if ( requiresReadAccess )
                {
                    if ( writeSuccess )
                    {
                        CheckPathReadAccess( testFileName, messages );
                    }
                    else
                    {
                        string message = loc.Get( "PathReadSkipped", "Read access to {0} could not be verified due to a previous error." );
                        messages.Add( new ServerAccessMessage( string.Format( message, path ), true ) );
                    }
                }

                if ( requiresDeleteAccess )
                {
                    if ( writeSuccess )
                    {
                        CheckPathDeleteAccess( testFileName, messages );
                        // The delete check has already removed the file, so the finally block must
                        // not delete it again.
                        shouldDeleteFile = false;
                    }
                    else
                    {
                        string message = loc.Get( "PathDeleteSkipped", "Delete access to {0} could not be verified due to a previous error." );
                        messages.Add( new ServerAccessMessage( string.Format( message, path ), true ) );
                    }
                }
            }
            finally
            {
                // The cleanup runs through CheckPathDeleteAccess, so even when delete access was
                // not required it adds a delete success or delete error message.
                if ( shouldDeleteFile )
                {
                    // Even if CheckPathWriteAccess raised an exception, it's still
                    // possible that it created the file.  In order to leave
                    // the folder in exactly the same way that we found it, we
                    // must try to remove our testFileName.
                    CheckPathDeleteAccess( testFileName, messages );
                }
            }
        }

        /// <summary>
        /// Uses Directory.GetAccessControl as the probe, so the path must exist and its security
        /// descriptor must be readable. A not-found path gets a message that also mentions
        /// permissions; any other failure includes the exception text.
        /// </summary>
        private static bool CheckPathExists( string share, ICollection<ServerAccessMessage> messages )
        {
            bool pathExists = false;
            try
            {
                Directory.GetAccessControl( share );
                pathExists = true;

                string message = loc.Get( "PathExistsVerified", "Path '{0}' exists." );
                message = string.Format( message, share );
                messages.Add( new ServerAccessMessage( message, false ) );
            }
            catch ( DirectoryNotFoundException )
            {
                string message = loc.Get( "PathReadFailed.NotFound", "Unable to access path '{0}' from machine {1} running as user {2}\\{3}: Either the share does not exist or the user does not have the necessary permissions to see it." );
                message = string.Format( message, share, Environment.MachineName, Environment.UserDomainName, Environment.UserName );
                messages.Add( new ServerAccessMessage( message, true ) );
            }
            catch ( Exception e )
            {
                string message = loc.Get( "PathReadFailed", "Unable to access path '{0}' from machine {1} running as user {2}\\{3}: {4}" );
                message = string.Format( message, share, Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }

            return pathExists;
        }

        /// <summary>
        /// Directory.Exists returns false instead of throwing for a missing or unreachable folder.
        /// The false branch therefore throws to route that case into the shared catch and its error
        /// text.
        /// </summary>
        private static bool CheckShareFolderExists( string folder, ICollection<ServerAccessMessage> messages )
        {
            bool pathExists = false;
            try
            {
                pathExists = Directory.Exists( folder );
                if ( pathExists )
                {
                    string message = loc.Get( "ShareFolderVerified", "WelleTec share folder '{0}' exists." );
                    message = string.Format( message, folder );
                    messages.Add( new ServerAccessMessage( message, false ) );
                }
                else
                {
                    string message = loc.Get( "ShareFolderNotFound", "Either the folder does not exist or the user does not have the necessary permissions to see it." );
                    throw new Exception( message );
                }
            }
            catch ( Exception e )
            {
                string message = loc.Get( "ShareFolderFailed", "Unable to access WelleTec share folder '{0}' from machine {1} running as user {2}\\{3}: {4}" );
                message = string.Format( message, folder, Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }

            return pathExists;
        }


        /// <summary>
        /// Overwrites the file with fixed text. The message shows the containing directory, not the
        /// file name.
        /// </summary>
        private static bool CheckPathWriteAccess( string file, ICollection<ServerAccessMessage> messages )
        {
            bool writeSuccess = false;

            try
            {
                File.WriteAllText( file, "Testing server access." );
                writeSuccess = true;

                string message = loc.Get( "ShareWriteVerified", "Write access to path '{0}' verified." );
                message = string.Format( message, Path.GetDirectoryName( file ) );
                messages.Add( new ServerAccessMessage( message, false ) );
            }
            catch ( Exception e )
            {
                string message = loc.Get( "ShareWriteFailed", "No write access to path on server '{0}' from machine {1} running as user {2}\\{3}: {4}" );
                message = string.Format( message, Path.GetDirectoryName( file ), Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }

            return writeSuccess;
        }

        /// <summary>
        /// Only checks that the test file can be read back; the content is not compared with what
        /// was written.
        /// </summary>
        private static void CheckPathReadAccess( string file, ICollection<ServerAccessMessage> messages )
        {
            try
            {
                File.ReadAllText( file );

                string message = loc.Get( "ShareReadVerified", "Read access to path '{0}' verified." );
                message = string.Format( message, Path.GetDirectoryName( file ) );
                messages.Add( new ServerAccessMessage( message, false ) );
            }
            catch ( Exception e )
            {
                string message = loc.Get( "ShareReadFailed", "No read access to path '{0}' from machine {1} running as user {2}\\{3}: {4}" );
                message = string.Format( message, Path.GetDirectoryName( file ), Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }
        }

        /// <summary>
        /// Removes the test file; the result is recorded as a message and never thrown.
        /// </summary>
        private static void CheckPathDeleteAccess( string file, ICollection<ServerAccessMessage> messages )
        {
            try
            {
                File.Delete( file );

                string message = loc.Get( "ShareDeleteVerified", "Delete access to path '{0}' verified." );
                message = string.Format( message, Path.GetDirectoryName( file ) );
                messages.Add( new ServerAccessMessage( message, false ) );
            }
            catch ( Exception e )
            {
                string message = loc.Get( "ShareDeleteFailed", "No delete access to path '{0}' from machine {1} running as user {2}\\{3}: {4}" );
                message = string.Format( message, Path.GetDirectoryName( file ), Environment.MachineName, Environment.UserDomainName, Environment.UserName, e.Message );
                messages.Add( new ServerAccessMessage( message, true ) );
            }
        }


        // Fields
        private readonly string serverName;
        private ServerAccessRequirements requirements;


        // Localization
        private static readonly Localizer loc = new Localizer();
    }
}
