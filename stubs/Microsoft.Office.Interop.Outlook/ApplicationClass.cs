// Stand-in for Outlook itself behind Microsoft.Office.Interop.Outlook.dll: ApplicationClass (the PIA's coclass) is a
// small in-memory Outlook that plays Outlook's part here. It creates mail items; Display opens an inspector and raises
// Inspectors.NewInspector; Save raises the item's Write event, Send its Send event (and closes the inspector unless
// cancelled); Close raises the inspector's Close. Nothing is stored or delivered.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public class ApplicationClass : Application
    {
        readonly InspectorsClass inspectors = new InspectorsClass();
        readonly ExplorerClass explorer = new ExplorerClass();

        /// <summary>
        /// ItemType is ignored: this always makes a mail item, where Outlook makes an item of the
        /// type asked for.
        /// </summary>
        public object CreateItem(OlItemType ItemType) { return new MailItemClass(this); }
        public NameSpace GetNamespace(string Type) { return new NameSpaceClass(); }
        public Inspectors Inspectors { get { return inspectors; } }
        public Explorer ActiveExplorer() { return explorer; }
        public void Quit() { }

        class NameSpaceClass : NameSpace, MAPIFolder
        {
            /// <summary>
            /// Any folder type gives this one object, named Inbox, unlike Outlook, where each
            /// default folder is its own folder.
            /// </summary>
            public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return this; }
            public string Name { get { return "Inbox"; } }
        }

        internal class InspectorsClass : List<Inspector>, Inspectors
        {
            public event InspectorsEvents_NewInspectorEventHandler NewInspector;
            internal void Open(Inspector inspector) { Add(inspector); NewInspector?.Invoke(inspector); }
        }

        class ExplorerClass : Explorer
        {
            /// <summary>
            /// This is always empty and SelectionChange is never raised, unlike Outlook, which
            /// returns the selected items.
            /// </summary>
            public Selection Selection { get { return new SelectionClass(); } }
            public void Close() { Close_?.Invoke(); }
            event ExplorerEvents_10_CloseEventHandler Close_;
            event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { Close_ += value; } remove { Close_ -= value; } }
            public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        }

        class SelectionClass : List<object>, Selection { }
    }

    public class MailItemClass : MailItem
    {
        readonly ApplicationClass application;
        InspectorClass inspector;

        public MailItemClass(ApplicationClass application) { this.application = application; }

        public string MessageClass { get; set; } = "IPM.Note";
        public string Subject { get; set; }
        public string Body { get; set; } = "";
        public UserProperties UserProperties { get; } = new UserPropertiesClass();
        public Recipients Recipients { get; } = new RecipientsClass();
        public Attachments Attachments { get; } = new AttachmentsClass();

        public void Display(object Modal = null)
        {
            if (inspector != null) return;
            inspector = new InspectorClass(this);
            ((ApplicationClass.InspectorsClass)application.Inspectors).Open(inspector);
        }

        public void Save() { bool cancel = false; Write?.Invoke(ref cancel); }

        public void Send()
        {
            bool cancel = false;
            Send_?.Invoke(ref cancel);
            if (!cancel) Close(OlInspectorClose.olDiscard);
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // olPromptForSave just discards, where Outlook would ask the user whether to save.
            if (SaveMode == OlInspectorClose.olSave) Save();
            if (inspector != null) { ((ApplicationClass.InspectorsClass)application.Inspectors).Remove(inspector); inspector.RaiseClose(); inspector = null; }
        }

        /// <summary>
        /// This does nothing, where Outlook moves the item to Deleted Items.
        /// </summary>
        public void Delete() { }

        public event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_SendEventHandler Send_;
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { Send_ += value; } remove { Send_ -= value; } }
        public event ItemEvents_10_ForwardEventHandler Forward;
    }

    class InspectorClass : Inspector
    {
        public InspectorClass(object item) { CurrentItem = item; }
        public object CurrentItem { get; }
        public void Close(OlInspectorClose SaveMode) { ((MailItemClass)CurrentItem).Close(SaveMode); }
        internal void RaiseClose() { Close_?.Invoke(); }
        event InspectorEvents_10_CloseEventHandler Close_;
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { Close_ += value; } remove { Close_ -= value; } }
        public event InspectorEvents_10_PageChangeEventHandler PageChange;
    }

    class UserPropertiesClass : List<UserProperty>, UserProperties
    {
        public UserProperty this[object Index] { get { return Index is int i ? base[i - 1] : Find((string)Index); } }
        public UserProperty Find(string Name, object Custom = null) { return this.FirstOrDefault(p => p.Name == Name); }
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var p = Find(Name) ?? new UserPropertyClass { Name = Name, Value = "" };
            if (!Contains(p)) base.Add(p);
            return p;
        }
    }

    class UserPropertyClass : UserProperty
    {
        public string Name { get; set; }
        public dynamic Value { get; set; }
    }

    class RecipientsClass : List<Recipient>, Recipients
    {
        public Recipient Add(string Name) { var r = new RecipientClass { Name = Name, Type = (int)OlMailRecipientType.olTo }; base.Add(r); return r; }
    }

    class RecipientClass : Recipient
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        /// <summary>
        /// This always succeeds with no address book lookup, where Outlook's Resolve can fail and
        /// return false.
        /// </summary>
        public bool Resolve() { return Resolved = true; }
    }

    class AttachmentsClass : List<Attachment>, Attachments
    {
        public Attachment this[object Index] { get { return base[(int)Index - 1]; } }
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Only the file's name is kept and no file is read, so a missing file goes unnoticed,
            // where Outlook copies the file into the item and fails on a missing one.
            var a = new AttachmentClass { FileName = System.IO.Path.GetFileName((string)Source), DisplayName = DisplayName as string ?? System.IO.Path.GetFileName((string)Source) };
            base.Add(a);
            return a;
        }
    }

    class AttachmentClass : Attachment
    {
        public string FileName { get; set; }
        public string DisplayName { get; set; }
    }
}
