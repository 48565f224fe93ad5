/*
 * Presents one row of a fax document listing as a bindable item. Its display properties read
 * columns straight from the DataRow, while the server Document behind the row is loaded by handle
 * only when needed and then kept in the document field. Reading Pages before that document exists
 * queues the item on the parent FaxStatusModel's background loader, which later calls GetPageCount
 * and posts a Pages change back through the captured SynchronizationContext. Viewing writes the
 * page images to a temp folder and opens a FaxViewerWindow on them; when it closes, the files are
 * deleted, the fax is marked seen and the parent list is reloaded. Deleting asks for confirmation,
 * deletes on the server and reloads the list as well.
 */
using Fax.Localization;
using Fax.XamlTools;
using OutlookAddInControls.Windows;
using WelleTec.Api.Client;
using WelleTec.Api.Common;
using Documents = WelleTec.Api.Common.Column.Documents;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace OutlookAddInControls.Models
{
    public class FaxModel : ModelBase
    {
        /// <summary>
        /// Set in ViewFaxImage and handed to the viewer, which uses the mail item for forwarding.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application currentApplication;
        private Microsoft.Office.Interop.Outlook.MailItem currentMailItem;
        /// <summary>
        /// Stays null until DeleteFax, ViewFaxImage or GetPageCount loads it; DeleteFax and
        /// ViewFaxImage reuse a loaded instance, while GetPageCount always replaces it.
        /// </summary>
        private Document document = null;
        private DataRow dataRow;
        private FaxStatusModel parent;
        /// <summary>
        /// Static, so every viewer opened by any FaxModel gets the same owner window.
        /// </summary>
        public static FaxStatusWindow parentWindow;
        protected SynchronizationContext SyncContext;

        public FaxModel(DataRow row, FaxStatusModel parent)
        {
            // Captured on the constructing thread; GetPageCount posts through it from the loader
            // task, so the model must be built on the UI thread.
            SyncContext = SynchronizationContext.Current;
            dataRow = row;
            this.parent = parent;
            InitRelayCommands();
        }

        void InitRelayCommands()
        {
            // All three commands are always enabled; refresh rebuilds the parent's whole list,
            // which replaces this item with a new model.
            RefreshViewCommand = new RelayCommand(delegate(object a) { parent.LoadFaxList(); },delegate(object a){return true;});
            ViewFaxCommand = new RelayCommand(delegate(object a) { ViewFaxImage(); }, delegate(object a) { return true; });
            DeleteFaxCommand = new RelayCommand(delegate(object a) { DeleteFax(); }, delegate(object a) { return true; });
        }

        void DeleteFax()
        {
            LocalizedString title = new LocalizedString(this.GetType(), "DeleteTitle", "Delete");
            LocalizedString deletePrompt = new LocalizedString(this.GetType(), "DeletePrompt", "Are you sure you want to delete this fax?");
            // Only a Yes answer goes on; No leaves the server and the list untouched.
            if (MessageBoxPlus.Show(null, deletePrompt, title, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                if (document == null)
                    document = parent.Connection.Server.LoadDocument((int)dataRow[Documents.handle.ToString()]);
                document.Delete();
                // LoadFaxList clears and refills FaxList, so this model drops out of the list
                // after the delete.
                parent.LoadFaxList();
            }
        }

        public void ViewFaxImage()
        {
            // A fixed folder under the user's temp path, shared by every viewer opened from the
            // list.
            string faxFolderPath = Path.Combine(Path.GetTempPath(), "Outlook2010Viewer");
            if (!Directory.Exists(faxFolderPath))
                Directory.CreateDirectory(faxFolderPath);
            if (document == null)
                document = parent.Connection.Server.LoadDocument((int)dataRow[Documents.handle.ToString()]);
            // The server writes the page images into the folder; their paths are collected in page
            // order for the viewer.
            LocalFiles imageFiles = document.GetImageFiles(faxFolderPath);
            List<string> imageFilePaths = new List<string>();
            foreach (WelleTec.Api.Client.File file in imageFiles)
            {
                imageFilePaths.Add(file.FullPath);
            }
            // The viewer forwards through the running Outlook (the add-in sets CurrentOlApplication at
            // startup); it builds its forwarding draft from a new mail item of that Outlook.
            currentApplication = FaxViewerModel.CurrentOlApplication;
            // With no Outlook application set, no mail item is created, and currentMailItem keeps
            // its earlier value (null the first time).
            if (currentApplication != null)
                currentMailItem = (Microsoft.Office.Interop.Outlook.MailItem)currentApplication.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            FaxViewerWindow viewer = new FaxViewerWindow(imageFilePaths, faxFolderPath, "", currentMailItem, currentApplication, document);
            viewer.Closing += new CancelEventHandler(viewer_Closing);
            viewer.Closed += new EventHandler(viewer_Closed);
            // The owner keeps the viewer above the status window; viewer_Closing clears it again
            // before the window goes away.
            viewer.Owner = FaxModel.parentWindow;
            viewer.Show();
        }

        void viewer_Closed(object sender, EventArgs e)
        {
            //-- cleanup the image files that we made
            FaxViewerWindow viewer = sender as FaxViewerWindow;
            foreach (string filename in viewer.ImageFiles)
            {
                if (System.IO.File.Exists(filename))
                    System.IO.File.Delete(filename);
            }
            // Directory.Delete without recursion throws if anything is left in the folder, so the
            // per-file deletes above must run first; while another open viewer still has its
            // images there, the shared folder stays.
            if (System.IO.Directory.Exists(viewer.tempFolder))
            {
                try { System.IO.Directory.Delete(viewer.tempFolder); }
                catch (System.IO.IOException) { }
            }
            // document was loaded by ViewFaxImage before this viewer opened, so it is non-null
            // when Mark runs below.
            viewer.Dispose();
            GC.Collect();
            // The fax is marked seen only once its viewer closes, and the reload lets the Viewed
            // column pick up the change.
            document.Mark(MARKFAX.SEEN);
            parent.LoadFaxList();
        }

        /// <summary>
        /// Detaches the viewer from the status window as it begins closing, so the owner link set
        /// in ViewFaxImage does not outlast it.
        /// </summary>
        void viewer_Closing(object sender, EventArgs e)
        {
            (sender as Window).Owner = null;
        }

        /// <summary>
        /// Combines two 32-bit flag columns into one 64-bit value: Flags fills bits 0 to 31 and
        /// FRFlags2 bits 32 to 63. For example, Flags 0x1 and FRFlags2 0x2 give
        /// 0x0000000200000001.
        /// </summary>
        protected Document.DocumentFlags Flags
        {
            get
            {
               unchecked
               {
                   UInt64 loword = System.Convert.ToUInt64(dataRow[Documents.Flags.ToString()]);
                   UInt64 hiword = System.Convert.ToUInt64(dataRow[Documents.FRFlags2.ToString()]);
                   return (Document.DocumentFlags)(loword | (hiword << 32));
               }
            }
        }

        public RelayCommand RefreshViewCommand { get; private set; }
        public RelayCommand ViewFaxCommand{get; private set;}
        public RelayCommand DeleteFaxCommand{get; private set;}
        /// <summary>
        /// These casts are direct: a DBNull value in the column throws InvalidCastException instead
        /// of giving null.
        /// </summary>
        public DateTime TransmissionTime { get { return (DateTime)dataRow[Documents.CreationTime.ToString()]; } }
        public string ToFrom { get { return (string)dataRow[Documents.ToCompany.ToString()]; } }
        public string Number { get { return (string)dataRow[Documents.Destination.ToString()]; } }
        public string Pages 
        { 
            get 
            {
                // The first read returns an empty string and queues this model. Each further read
                // made while document is still null queues it again. Once GetPageCount raises the
                // Pages change, the binding reads again and gets the count.
                if (document == null)
                {
                    parent.AddLoadTask(this);
                    return "";
                }

                // Invariant culture, so 12 pages always shows as "12".
                return document.TotalPages.ToString(CultureInfo.InvariantCulture);
            } 
        }
        /// <summary>
        /// Both flags are tested against the combined 64-bit value from Flags, not against the raw
        /// Flags column alone.
        /// </summary>
        public bool Viewed { get { return (this.Flags & Document.DocumentFlags.Viewed) != 0; } }
        public bool Printed { get { return (this.Flags & Document.DocumentFlags.Printed) != 0; } }
        public string BillingCode1 { get { return (string)dataRow[Documents.BillInfo1.ToString()]; } }
        public string BillingCode2 { get { return (string)dataRow[Documents.BillInfo2.ToString()]; } }
        public string UniqueID { get { return (string)dataRow[Documents.UniqueID.ToString()]; } }
        public string Status { get { return GetStatusString(); } }
        
        /// <summary>
        /// Runs on the loader task's thread. It always reloads the document, then raises the Pages
        /// change on the UI context, because the bound getter must run there.
        /// </summary>
        public void GetPageCount()
        {
            document = parent.Connection.Server.LoadDocument((int)dataRow[Documents.handle.ToString()]);
            SyncContext.Post(delegate(object a) { DoPropertyChanged("Pages"); }, null);
        }

        /// <summary>
        /// Only the low flag word is passed as flags here; FRFlags2 goes in separately.
        /// DelaySendUntilTime is read and converted only for voice requests, and otherwise the
        /// status time stays 0.
        /// </summary>
        public string GetStatusString()
        {
            // Only the low flag column is read here; bits from FRFlags2 never reach this value.
            FAXFLAG flags = (FAXFLAG)Convert.ToInt64(dataRow[Documents.Flags.ToString()]);
            UInt32 statusTime = 0;
            if ((flags & FAXFLAG.VOICE_REQUEST) != 0)
                statusTime = Convert.ToUInt32(parent.Connection.Server.LocalTimeToCTime((DateTime)dataRow[Documents.DelaySendUntilTime.ToString()]));
            STATUS_TYPE type = STATUS_TYPE.FAX_UI;
            // The server builds the status text from the status code, error code, low flags, delay
            // time, pages-in-front count, FRFlags2 and destination. A DBNull destination is sent
            // as an empty string, and the status type is passed by ref starting as FAX_UI.
            return parent.Connection.Server.GetStatus(Convert.ToUInt16(dataRow[Documents.Status.ToString()]),
                Convert.ToUInt16((int)dataRow[Documents.ErrorCode.ToString()]),
                (UInt32)flags, statusTime, 
                Convert.ToUInt16(dataRow[Documents.PagesInFront.ToString()]),
                Convert.ToUInt32(dataRow[Documents.FRFlags2.ToString()]), 
                dataRow[Documents.Destination.ToString()] != DBNull.Value ? (string)dataRow[Documents.Destination.ToString()] : "",
                ref type);
        }
    }
}
