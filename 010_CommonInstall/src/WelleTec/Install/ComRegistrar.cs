/*
 * Registers and unregisters a fixed set of COM libraries found under the install folder.
 * ComRegistrar builds a ComFileCollection of ComFile entries, and the collection walks them in
 * list order. Each entry skips a file that does not exist and otherwise hands the work to its
 * subclass: NativeComFile runs regsvr32 silently, and DotNetComFile runs regasm from the running
 * runtime's directory. A non-empty string returned from SpawnProcess counts as failure, which is
 * logged and rethrown. Registration stops at the first failure, while all three ComRegistrar
 * unregister paths pass ignoreErrors as true so every entry is attempted.
 */
namespace WelleTec.Install
{
	using System;
	using System.Collections.ObjectModel;
	using System.IO;

	using global::WelleTec.Tools.Configuration;
	using global::WelleTec.Tools.Diagnostics;
	using global::WelleTec.Tools.Localization;
	using global::WelleTec.Tools.Processes;
    using global::System.Runtime.InteropServices;

    [ComVisible( false )]
    public static class ComRegistrar
	{
        [ComVisible( false )]
        public static void RegisterAllComFiles( String installFolder, EzTrace trace )
        {
            // Registration follows the list order exactly and stops at the first entry that fails.
            ComFileCollection files = CreateList( installFolder );
            files.Register( trace );
        }

        [ComVisible( false )]
        public static void UnregisterAllComFiles( String installFolder, EzTrace trace )
        {
            ComFileCollection files = CreateList( installFolder );
            // Passing true makes the removal best-effort: one file that fails does not keep the
            // rest registered.
            files.Unregister( true, trace );
        }

        [ComVisible( false )]
        public static void UnregisterComFile( String comFile, String installFolder, EzTrace trace )
        {
            // Whatever file is passed is treated as a native library and goes through regsvr32,
            // even if it is a managed assembly.
            ComFileCollection files = new ComFileCollection {
                    new NativeComFile( Path.Combine( installFolder, comFile ) )
            };
            
            files.Unregister( true, trace );
        }

		/// <summary>
		/// The list mixes native and managed libraries, and each entry's class decides whether
		/// regsvr32 or regasm handles it. Paths are relative to the install folder.
		/// </summary>
		private static ComFileCollection CreateList( String installFolder )
		{
			return new ComFileCollection {
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\rfcomapi.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\xmlinst.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\RFObj.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\RFaxView.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\RFaxUI.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\RFaxVwrCtrl.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"Shared Files\RFScan.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"WebApps\SecureDocs\Apps\ASPRegAccess.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"WebApps\SecureDocs\Apps\AspEmail.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"WorkSrv\wsole.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"WorkSrv\wsole2.dll" ) ),
                new DotNetComFile( Path.Combine( installFolder, @"Worksrv\CDT\RecoStar\bin\OCEBaseClass.dll" ) ),
                new DotNetComFile( Path.Combine( installFolder, @"CPPG\PPGClientWrapper.dll" ) ),
                new DotNetComFile( Path.Combine( installFolder, @"CPPG\PPGConfig.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"CPPG\MessageMaster.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"CPPG\SMSCCSDK.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"CPPG\SMSSMPP.dll" ) ),
                new NativeComFile( Path.Combine( installFolder, @"CPPG\mmicom.dll" ) ),
				new NativeComFile( Path.Combine( installFolder, @"RFaxGate\ExchSnap.dll" ) ),
				new DotNetComFile( Path.Combine( installFolder, @"Shared Files\WelleTec.DocTransport.dll" ) ),
			};
		}
	}

	/// <summary>
	/// Holds only the file path. Register and Unregister check that the file exists, and only then
	/// call the subclass hook.
	/// </summary>
	[ComVisible( false )]
	public abstract class ComFile
	{
		private readonly String file;

		protected ComFile( String file )
		{
			this.file = file;
		}

        [ComVisible( false )]
        public String File
		{
			get { return this.file; }
		}

        [ComVisible( false )]
        public void Register( EzTrace trace )
        {
            // A missing file is skipped without a trace message, so components that were not
            // installed are not errors.
            if ( System.IO.File.Exists( this.file ) )
            {
                this.OnRegister( trace );
            }
        }

        [ComVisible( false )]
        public void Unregister( EzTrace trace )
        {
            if ( System.IO.File.Exists( this.file ) )
            {
                this.OnUnregister( trace );
            }
        }

		protected abstract void OnRegister( EzTrace trace );
		protected abstract void OnUnregister( EzTrace trace );
	}

	[ComVisible( false )]
	public class NativeComFile : ComFile
	{
		private static readonly Localizer loc = new Localizer();

		public NativeComFile( String file )
			: base( file )
		{
		}

        protected override void OnRegister( EzTrace trace )
        {
            try
            {
                // /s suppresses regsvr32's message boxes. With no directory given, regsvr32.exe is
                // found through the normal search path, and the quotes keep paths with spaces
                // intact.
                String err = ProcessUtils.SpawnProcess( "regsvr32.exe", String.Format( "/s \"{0}\"", this.File ) );

                if ( !String.IsNullOrEmpty( err ) )
                {
                    // Turns a reported error into an exception so the one catch block below
                    // handles logging for both kinds of failure.
                    throw new Exception( err );
                }
                trace.Verbose( String.Format(loc.Get("RegisterSuccess", "COM Registration: Registered '{0}'."), this.File) );
            }
			catch ( Exception ex )
			{
				trace.Error( String.Format(loc.Get("RegisterFailure", "COM Registration: Failed to register '{0}'"), this.File), ex );
				// The bare throw rethrows the original exception with its stack trace after
				// logging.
				throw;
			}
        }

        protected override void OnUnregister( EzTrace trace )
        {
            try
            {
                // /u makes regsvr32 call the library's unregister entry point instead of its
                // register entry point.
                String err = ProcessUtils.SpawnProcess( "regsvr32.exe", String.Format( "/u /s \"{0}\"", this.File ) );

                if ( !String.IsNullOrEmpty( err ) )
                {
                    throw new Exception( err );
                }
                trace.Verbose( String.Format(loc.Get("UnregisterSuccess", "COM Registration: Unregistered '{0}'."), this.File) );
            }
			catch ( Exception ex )
			{
				trace.Error( String.Format(loc.Get("UnregisterFailure", "COM Registration: Failed to unregister '{0}'"), this.File), ex );
				throw;
			}
        }
	}

	[ComVisible( false )]
	public class DotNetComFile : ComFile
	{
		private static readonly Localizer loc = new Localizer();

		private static readonly String RegasmFullPath;

		static DotNetComFile()
		{
			// The regasm path comes from the directory that holds the core library, which is the
			// running runtime's framework folder, such as ...\Framework64\<version>\regasm.exe.
			// This keeps the registration tool's bitness and version in step with the running
			// process.
			RegasmFullPath = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( typeof( System.Object ).Assembly.Location ), "regasm.exe" );
		}

		public DotNetComFile( String file ) 
			: base( file )
		{

		}

        protected override void OnRegister( EzTrace trace )
        {
            try
            {
                trace.Verbose( String.Format(loc.Get("OnRegister", "RegasmFullPath: '{0}'"), RegasmFullPath) );
                // /codebase records the assembly's file location in the registry, so COM clients
                // can load it from the install folder.
                String err = ProcessUtils.SpawnProcess( RegasmFullPath, String.Format( @"/silent /codebase ""{0}""", this.File ) );

                if ( !String.IsNullOrEmpty( err ) )
                {
                    throw new Exception( err );
                }
                trace.Verbose( String.Format(loc.Get("RegisterSuccess", "Regasm Registration: Registered '{0}'."), this.File) );
            }
			catch ( Exception ex )
			{
				trace.Error( String.Format(loc.Get("RegisterFailure", "Regasm Registration: Failed to register '{0}'"), this.File), ex );
				throw;
			}
        }

        protected override void OnUnregister( EzTrace trace )
        {
            try
            {
                // Unregistration does not need /codebase, because regasm removes the entries for
                // the types found in the assembly.
                String err = ProcessUtils.SpawnProcess( RegasmFullPath, String.Format( "/unregister /silent \"{0}\"", this.File ) );

                if ( !String.IsNullOrEmpty( err ) )
                {
                    throw new Exception( err );
                }
                trace.Verbose( String.Format(loc.Get("UnregsterSuccess", "Regasm Registration: Unregistered '{0}'."), this.File) );
            }
			catch ( Exception ex )
			{
				trace.Error( String.Format(loc.Get("UnregisterFailure", "Regasm Registration: Failed to unregister '{0}'"), this.File), ex );
				throw;
			}
        }
    }

    [ComVisible( false )]
    public class ComFileCollection : Collection<ComFile>
    {
        [ComVisible( false )]
        public void Register( EzTrace trace )
        {
            // There is no catch here, so the first exception ends the loop, and later entries stay
            // unregistered.
            foreach ( ComFile cf in this )
            {
                cf.Register( trace );
            }
        }

        [ComVisible( false )]
        public void Unregister( bool ignoreErrors, EzTrace trace )
        {
            foreach ( ComFile cf in this )
            {
                try
                {
                    cf.Unregister( trace );
                }
				catch
				{
					// With ignoreErrors set, the exception is dropped and the loop moves on to the
					// next entry. Otherwise the bare throw passes it up unchanged.
					if ( !ignoreErrors )
					{
	                    throw;
					}
                }
            }
        }
    }
}
