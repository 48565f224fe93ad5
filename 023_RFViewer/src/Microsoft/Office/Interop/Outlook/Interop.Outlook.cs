#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{


    #region Enumerates

    /// <summary>
    /// TypeIdentifier with the Outlook type library GUID lets this local definition stand in for
    /// the real interop type, so member values must keep matching it.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olPostItem = 6,
        olDistributionListItem = 7,
    }

    /// <summary>
    /// Values are not contiguous; they must equal the Outlook numbers, not positions.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16,
        olPublicFoldersAllPublicFolders = 18,
    }

    #endregion    

    #region Coclasses

    //
    // Summary:
    //     Represents a collection of all the Attachment objects in the specified Item
    //     object.
    [System.Runtime.InteropServices.ComImport]
    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.Guid("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments : System.Collections.IEnumerable
    {
        //
        // Summary:
        //     Creates a new attachment. Returns an Attachment object that represents the
        //     new attachment.
        //
        // Parameters:
        //   Source:
        //     Required; Object. The source file for this attachment.
        //
        //   Type:
        //     Optional; Object. The type of the new attachment.
        //
        //   Position:
        //     Optional; Object. The position of the attachment in the item.
        //
        //   DisplayName:
        //     Optional; Object. Represents the display name for the attachment. If this
        //     parameter is not specified, the file name is displayed.
        [System.Runtime.InteropServices.DispId(101)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Attachment Add([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Position, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayName);
    }


    //
    // Summary:
    //     Represents a mail message.
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00063034-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _MailItem
    {
        //
        // Summary:
        //     Gets the attachments of the item.
        [System.Runtime.InteropServices.DispId(63509)]
        Microsoft.Office.Interop.Outlook.Attachments Attachments { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] [System.Runtime.InteropServices.DispId(63509)] get; }

        //
        // Summary:
        //     Gets or sets the subject of the item.
        [System.Runtime.InteropServices.DispId(55)]
        string Subject { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.DispId(55)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][System.Runtime.InteropServices.DispId(55)][param: System.Runtime.InteropServices.In][param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        //
        // Summary:
        //     Displays the item in a new window.
        //
        // Parameters:
        //   Modal:
        //     Optional; Object. Whether the window is shown modally.
        [System.Runtime.InteropServices.DispId(61606)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Display([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Modal);
    }

    //
    // Summary:
    //     Represents the Microsoft Outlook application.
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00063001-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Application
    {
        //
        // Summary:
        //     Creates a new Microsoft Outlook item. Returns an IDispatch object that represents
        //     the new item.
        //
        // Parameters:
        //   ItemType:
        //     Required. Specifies the type of item to create.
        [System.Runtime.InteropServices.DispId(266)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object CreateItem([System.Runtime.InteropServices.In] Microsoft.Office.Interop.Outlook.OlItemType ItemType);

        //
        // Summary:
        //     Returns a NameSpace object of the specified type.
        //
        // Parameters:
        //   Type:
        //     Required. MAPI is the only valid type in Microsoft Outlook. Case insensitive;
        //     may appear as either "MAPI" or "mapi".
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(272)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Outlook.NameSpace GetNamespace([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Type);
        //
        // Summary:
        //     Quits the Office application.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(275)]
        void Quit();
    }


    #endregion
}
#pragma warning restore 1591
