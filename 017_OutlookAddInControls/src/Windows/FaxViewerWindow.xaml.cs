/*
 * Shows fax image files in a hosted viewer control and prepares a draft Outlook mail for
 * forwarding them. The constructor stores the image list and temp folder in instance fields and on
 * FaxViewerModel through its type name, and builds and saves the draft when a source mail is
 * given. WindowLoaded later passes the same values to the viewer control, and WindowClosed
 * discards and deletes the draft.
 */
using Microsoft.Office.Interop.Outlook;
using OutlookAddInControls.Models;
using WelleTec.Api.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI.WebControls;
using System.Windows;
using MessageBox = System.Windows.MessageBox;
using File = System.IO.File;


namespace OutlookAddInControls.Windows
{
    /// <summary>
    /// Interaction logic for FaxViewerWindow.xaml
    /// </summary>
    public partial class FaxViewerWindow : Window, IDisposable
    {
        #region Properties

        public string ImageName { get; set; }
        public Document Document { get; set; }
        public string tempFolder;
        public Microsoft.Office.Interop.Outlook.MailItem currentMailItem;
        public Microsoft.Office.Interop.Outlook.Application currentApplication;
        public List<string> ImageFiles { get; set; }

        #endregion Properties

        #region Constructors + Destructors

        public FaxViewerWindow()
        {
            InitializeComponent();
        }

        public FaxViewerWindow(List<string> localFiles, string tempFolder, string attachmentname, Microsoft.Office.Interop.Outlook.MailItem mailitem, Microsoft.Office.Interop.Outlook.Application Application, Document doc = null)
        {
            InitializeComponent();
            this.ImageFiles = localFiles;
            this.tempFolder = tempFolder;
            this.Document = doc;
            // These are set through the type rather than this instance, so a later window replaces
            // the values an earlier one set.
            FaxViewerModel.tempFaxImageFolderPath = tempFolder;
            FaxViewerModel.faxImageFiles = this.ImageFiles;
            this.currentApplication = Application;
            if (mailitem != null)
            {
                // The draft is created through Application, so Application must not be null
                // whenever a source mail is passed.
                this.currentMailItem = (Microsoft.Office.Interop.Outlook.MailItem)this.currentApplication.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                this.currentMailItem.Subject = "FWDFAX:" + mailitem.Subject;
                this.currentMailItem.Body = mailitem.Body;
                // Any failure while attaching is swallowed, and the draft is still saved below,
                // just without the attachment.
                try
                {
                    if (mailitem.Attachments.Count > 0)
                    {
                        FileInfo fromFile = new FileInfo(attachmentname);

                        // Outlook attachment indexes start at 1, so this is the first attachment's
                        // name in attachmentname's folder, e.g. C:\tmp\abc.tmp with fax.tif gives
                        // C:\tmp\fax.tif.
                        string srcFile = Path.Combine(fromFile.DirectoryName, Path.GetFileName(mailitem.Attachments[1].FileName.ToString()));

                        // If a file with that name already exists, the move is skipped and the
                        // existing file is attached instead.
                        if (!File.Exists(srcFile))
                        {
                            fromFile.MoveTo(srcFile);
                        }
                        // olByValue stores a copy in the item, so the file can be deleted next.
                        // Passing the body length as the position places the attachment after the
                        // body text.
                        this.currentMailItem.Attachments.Add(srcFile, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, this.currentMailItem.Body.Length, Type.Missing);
                        File.Delete(srcFile);
                    }
                }
                catch (System.Exception Ex)
                {
                    var m = Ex.Message;
                }
                this.currentMailItem.Save();

            }
            
        }


        #endregion Constructors + Destructors

        #region Event handlers

        /// <summary>
        /// Runs after the constructor, so the control gets the draft and paths already prepared
        /// there.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.FaxViewerControl.TempFolder = tempFolder;
            this.FaxViewerControl.ImagePaths = ImageFiles;
            this.FaxViewerControl.Document = Document; 
            this.FaxViewerControl.currentMailitem = currentMailItem;
            this.FaxViewerControl.currentApplication = currentApplication;
        }

        #endregion Event handlers

        #region Methods

        /// <summary>
        /// Creates the folder if it is missing and returns a random name inside it. The file itself
        /// is not created.
        /// </summary>
        public static string GetRandomFileName(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return Path.Combine(folder, Path.GetRandomFileName());
        }
        #endregion Methods

        private void WindowClosed(object sender, EventArgs e)
        {
            // With no source mail, currentMailItem is null, and the exception this throws is
            // caught and ignored.
            try
            {
                this.currentMailItem.Close(OlInspectorClose.olDiscard);
                this.currentMailItem.Delete();
            }
            catch (System.Exception Ex)
            {
                var m = Ex.Message;
            }
        }

        #region Dispose Support

        /// <summary>
        /// Disposes the hosted fax viewer control
        /// </summary>
        public void Dispose()
        {
            // Only the viewer control is disposed here. The draft is handled in WindowClosed.
            FaxViewerControl.Dispose();
        }

        #endregion Dispose Support
    }


}
