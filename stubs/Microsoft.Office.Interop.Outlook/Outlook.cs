// Stand-in for Microsoft.Office.Interop.Outlook.dll, the Outlook primary interop assembly: the Outlook object-model
// interfaces, enums and event delegates that 015 (add-in), 017 (add-in controls) and 023 (RFViewer) call, with the
// names, shapes and enum values of the real assembly (members the suite does not call are left out).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16, olPublicFoldersAllPublicFolders = 18 }
    public enum OlUserPropertyType { olOutlookInternal = 0, olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olDuration = 7, olKeywords = 11, olPercent = 12, olCurrency = 14, olFormula = 18, olCombination = 19, olInteger = 20 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_PageChangeEventHandler(ref string ActivePageName);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public interface _Application
    {
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        void Quit();
    }

    public interface ApplicationEvents_11_Event { }

    /// <summary>The Outlook application (coclass: <c>new Application()</c> starts the stand-in Outlook).</summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application, ApplicationEvents_11_Event { }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        string Name { get; }
    }

    public interface _MailItem
    {
        string MessageClass { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        UserProperties UserProperties { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        void Display(object Modal = null);
        void Save();
        void Send();
        void Close(OlInspectorClose SaveMode);
        void Delete();
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_ForwardEventHandler Forward;
    }

    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface UserProperties : System.Collections.IEnumerable
    {
        int Count { get; }
        UserProperty this[object Index] { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
        UserProperty Find(string Name, object Custom = null);
    }

    public interface UserProperty
    {
        string Name { get; }
        dynamic Value { get; set; }
    }

    public interface Recipients : System.Collections.IEnumerable
    {
        int Count { get; }
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        string Name { get; }
        int Type { get; set; }
        bool Resolved { get; }
        bool Resolve();
    }

    public interface Attachments : System.Collections.IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }

    public interface Attachment
    {
        string FileName { get; }
        string DisplayName { get; }
    }

    public interface _Inspector
    {
        object CurrentItem { get; }
        void Close(OlInspectorClose SaveMode);
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
        event InspectorEvents_10_PageChangeEventHandler PageChange;
    }

    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    public interface _Inspectors : System.Collections.IEnumerable
    {
        int Count { get; }
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    public interface _Explorer
    {
        Selection Selection { get; }
        void Close();
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    public interface Selection : System.Collections.IEnumerable
    {
        int Count { get; }
    }
}
