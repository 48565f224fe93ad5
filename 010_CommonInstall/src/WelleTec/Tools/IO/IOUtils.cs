using System;
using System.IO;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;


namespace WelleTec.Tools.IO
{
    /// <summary>
    /// Specify the desired option for how FileCopy should handle
    /// the <see cref="FileAttributes.ReadOnly"/> keeping in mind
    /// that the source and destination file may not have the same
    /// desired setting.
    /// </summary>
    public enum CopyFileReadOnlyMode
    {
        /// <summary>
        /// Set the destination <see cref="FileAttributes.ReadOnly"/>
        /// to the value of the source. This is the default mode of
        /// operation for <see cref="File.Copy(string,string,bool)"/>.
        /// </summary>
        CopySource,
        /// <summary>
        /// Attempt to preserve the state of destination. If the destination
        /// did not exist, the only guarantee we have is that the copy of the
        /// file will be read/write.
        /// </summary>
        KeepDestinationOrClear,
        /// <summary>
        /// Attempt to preserve the state of destination. If the destination
        /// did not exist, the only guarantee we have is that the copy of the
        /// file will be read only.
        /// </summary>
        KeepDestinationOrSet,
        /// <summary>
        /// Attempt to preserve the state of destination. If the destination
        /// did not exist, the state of the copy on the source will persist
        /// on the copy of the destination. 
        /// </summary>
        KeepDestinationOrSource,
        /// <summary>
        /// Always set the <see cref="FileAttributes.ReadOnly"/> attribute
        /// of the copy.
        /// </summary>
        AlwaysSet,
        /// <summary>
        /// Never set the <see cref="FileAttributes.ReadOnly"/> attribute
        /// of the copy.
        /// </summary>
        AlwaysClear,
    }

    /// <summary>
    /// Specifies how <see cref="DirectoryUtils.CopyDirectory(DirectoryInfo,DirectoryInfo,DirectoryCopyOptions,CopyFileReadOnlyMode,DirectoryErrorHandler,object)"/>
    /// should function.
    /// </summary>
    [Flags()]
    public enum DirectoryCopyOptions    
    {
        /// <summary>
        /// No special behavior is used.
        /// </summary>
        None    = 0x00,
        /// <summary>
        /// Only copy files, do not recurse subdirectories.
        /// </summary>
        DontRecurseSubdirectories = 0x01,
    }

    /// <summary>
    /// Specifies how <see cref="DirectoryUtils.DeleteDirectory(DirectoryInfo,DirectoryDeleteOptions,DirectoryErrorHandler,object)"/>
    /// should function.
    /// </summary>
    [Flags()]
    public enum DirectoryDeleteOptions
    {
        /// <summary>
        /// No special behavior is used.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Only delete files, do not recurse subdirectories.
        /// </summary>
        DontRecurseSubdirectories = 0x01,
    }

    /// <summary>
    /// A handler delegate that is called when an error occurs on a file or
    /// directory during a directory operation.
    /// </summary>
    public delegate void  DirectoryErrorHandler(string path, bool isDirectory, Exception error, object context);

}
