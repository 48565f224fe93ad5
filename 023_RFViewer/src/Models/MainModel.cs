/*
 * Acts as the view model behind the main viewer window. It holds the open documents and the
 * selected one, and exposes command groups for files, paging, rotation, zoom, annotation tools,
 * help and messages to a source process. Most view state (tool mode, page, rotation, annotation
 * color) is written to every image document at once. Reads come from the current image document
 * or, when that is not an image, from the first image document in the collection. Messages sent to
 * the source process raise a waiting flag, which clears when the send finishes or, for previous
 * and next fax, only when MessageReceived is called.
 */
using Fax;
using Fax.Imaging;
using Fax.IO;
using Fax.XamlTools;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


namespace RFViewer.Models
{
    /// <summary>
    /// Backing store for the main view
    /// </summary>
    public class MainModel : ModelBase
    {

        public MainModel()
        {
            // The collection must exist before the Init methods run: InitZoom sets Zoom and
            // ZoomMode, and their setters walk Documents through GetImageDocument and
            // ReevaluateZoomAttributes.
            Documents = new ObservableCollection<DocumentModel>();
            Config = new MainConfigModel();

            // InitFax must run before anything sets HasPdf, because that setter calls
            // ShowPdfCommand.UpdateCanExecute. The paging, zoom and help commands must also exist
            // before Add is called, since Add refreshes them.
            InitFile();
            InitZoom();
            InitPaging();
            InitFax();
            InitTools();
            InitHelp();

            ShowDiagnosticsCommand = new Command(param => ShowDiagnostics());
            ToggleDiagnosticsCommand = new Command(param => ToggleDiagnostics());
            // Title is computed once here and again whenever DocumentName changes. With no name
            // yet, it is the plain window title.
            Title = OnGetTitle();
        }

        #region Diagnostics


        private void ToggleDiagnostics()
        {
            // Only flips the flag and raises a change notice; whatever shows or hides diagnostics
            // reacts to IsShowingDiagnostics.
            IsShowingDiagnostics = !IsShowingDiagnostics;
        }



        private void ShowDiagnostics()
        {
            // Passes the window returned by TryGetWindow to the application-level model, which
            // does the actual display.
            App.Current.Model.ShowDiagnostics(TryGetWindow());
        }


        /// <summary>
        /// Gets whether WCF diagnostics is being displayed
        /// </summary>
        public bool IsShowingDiagnostics
        {
            get
            {
                return isShowingDiagnostics;
            }
            private set
            {
                isShowingDiagnostics = value;
                DoPropertyChanged(() => IsShowingDiagnostics);
            }
        }
        /// <summary>
        /// Backing field for IsShowingDiagnostics; starts false.
        /// </summary>
        bool isShowingDiagnostics;

        public ICommand ShowDiagnosticsCommand { get; private set; }
        public ICommand ToggleDiagnosticsCommand { get; private set; }


        #endregion


        #region Configuration
        
        /// <summary>
        /// Gets the configuration model
        /// </summary>
        public MainConfigModel Config { get; private set; }
        
        #endregion


        #region Document management


        /// <summary>
        /// Gets the documents
        /// </summary>
        public ObservableCollection<DocumentModel> Documents { get; private set; }

        
        /// <summary>
        /// Gets or sets the current document
        /// </summary>
        public DocumentModel CurrentDocument
        {
            get
            {
                return currentDocument;
            }
            set
            {
                // The field is stored before Selected is called, so code running inside Selected
                // already sees the new CurrentDocument. Null is accepted and simply clears the
                // selection.
                currentDocument = value;
                DoPropertyChanged(() => CurrentDocument);

                // Selected is skipped for null, so clearing the selection only raises the notices
                // below.
                if (CurrentDocument != null)
                {
                    CurrentDocument.Selected();
                }

                // These four properties are computed from CurrentDocument and have no setters, so
                // their change notices must be raised here or bound controls keep stale values.
                DoPropertyChanged(() => IsImageDocumentSelected);
                DoPropertyChanged(() => IsTextDocumentSelected);
                DoPropertyChanged(() => CanPrint);
                DoPropertyChanged(() => CanSave);
            }
        }


        /// <summary>
        /// Gets whether an image document is selected
        /// </summary>
        public bool IsImageDocumentSelected
        {
            get
            {
                // A document that is not an image document yields null from the cast and counts as
                // not selected.
                var image = CurrentDocument as ImageDocumentModel;

                if (image == null)
                {
                    return false;
                }

                // An image document whose paged image is the Nil placeholder is treated as having
                // no image, so image-only UI stays disabled for it.
                return !(image.PagedImage is NilPagedImageModel);
            }
        }


        /// <summary>
        /// Gets whether a text document is selected
        /// </summary>
        public bool IsTextDocumentSelected
        {
            get
            {
                return CurrentDocument is TextDocumentModel;
            }
        }

        
        string documentName;
        DocumentModel currentDocument;


        /// <summary>
        /// Gets or sets the document name, most often the filename
        /// </summary>
        public string DocumentName
        {
            get
            {
                return documentName;
            }
            set
            {
                // Each assignment recomputes Title through OnGetTitle. A null or whitespace name
                // falls back to the bare window title.
                documentName = value;
                DoPropertyChanged(() => DocumentName);
                Title = OnGetTitle();
            }
        }


        bool isReadOnly;
        /// <summary>
        /// Key of the document that was current when CloseDocuments last ran. It stays null until
        /// then, and RestoreLastSelectedDocument uses it to reselect a document with the same key.
        /// </summary>
        string lastSelectedDocKey;

        /// <summary>
        /// Gets or sets whether editing features are allowed
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
                DoPropertyChanged(() => IsReadOnly);
            }
        }


        /// <summary>
        /// With no document name the title is just the base window title; otherwise both are
        /// combined through the format resource. ModelBase.Title holds the result.
        /// </summary>
        protected string OnGetTitle()
        {
            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                return Properties.Resources.MainWindow_Title;
            }
            else
            {
                return string.Format(Properties.Resources.MainWindow_Title_Format,
                    Properties.Resources.MainWindow_Title, DocumentName);
            }
        }


        protected override Task OnCancel()
        {
            // The main window is closed before the base cancel task is returned, so the base
            // behavior runs after the close has been requested.
            App.Current.MainWindow.Close();
            return base.OnCancel();
        }






        #endregion


        #region Document methods
        
        /// <summary>
        /// Closes all documents
        /// </summary>
        public async Task<bool> CloseDocuments()
        {
            // The current key is recorded even if closing later fails. This lets
            // RestoreLastSelectedDocument reselect a document with that key once documents are
            // added again.
            if (CurrentDocument != null)
            {
                lastSelectedDocKey = CurrentDocument.Key;
            }

            bool okay = true;

            // Works on a snapshot so the collection can be changed later without disturbing the
            // loop. The first loop never removes anything.
            var docs = Documents.ToArray();

            foreach (var doc in docs)
            {
                // Documents are closed in order. The && skips Close once okay is false, and the
                // break stops the loop at the first document whose Close returns false. Example:
                // with three documents where the second refuses, the third is never asked.
                okay = okay && await doc.Close();

                if (!okay)
                {
                    break;
                }
            }

            if (!okay)
            {
                return false;
            }

            // Removal happens only after every Close returned true. On any refusal the collection
            // is left exactly as it was, and the method returns false.
            foreach (var doc in docs)
            {
                Documents.Remove(doc);
            }

            return true;
        }


        /// <summary>
        /// Adds an individual document
        /// </summary>
        /// <param name="document"></param>
        public async Task Add(DocumentModel document)
        {
            // Main is set before anything else, so the document can reach this model during the
            // removal and refresh steps below.
            document.Main = this;

            bool okay = true;
            
            // A document with a non-blank key replaces all existing documents with the same key;
            // they are closed and removed first. A null or whitespace key skips this step, so
            // duplicates are allowed for unkeyed documents.
            if (!string.IsNullOrWhiteSpace(document.Key))
            {
                okay = await RemoveDocument(document.Key);
            }

            if (!okay)
            {
                // When an existing document with the same key refuses to close, the new document
                // is not added and the caller gets UserCancelledException instead of a return
                // value.
                throw new UserCancelledException();
            }

            Documents.Add(document);

            // For image documents, every image document is reset to page 0. The tool mode is
            // re-applied to all of them, so the new document takes on the mode read from the
            // current or first image document.
            if (document is ImageDocumentModel)
            {
                SetCurrentPage(0);
                SetToolMode(AnnotationMode);
            }

            // HasImage and FirstPagedImage depend on the collection's contents, so the zoom and
            // image-info commands are asked to re-query their enabled state.
            ReevaluateZoomCommands();
            ReevaluateHelpCommands();
        }


        /// <summary>
        /// Deletes all documents
        /// </summary>
        public void Delete()
        {
            // Calls Delete on every document but does not remove any of them from the collection.
            foreach (var doc in Documents)
            {
                doc.Delete();
            }
        }


        /// <summary>
        /// Remove documents associated with a specific key
        /// </summary>
        /// <param name="key"></param>
        public async Task<bool> RemoveDocument(string key)
        {
            bool okay = true;

            // Collects all documents whose key equals the given one. A null key matches only
            // documents whose Key is null.
            var docs = Documents.Where(doc => doc.Key == key).ToArray();

            foreach (var doc in docs)
            {
                // The non-short-circuit & still awaits Close on every matching document after one
                // returns false. Nothing is removed unless all of them returned true.
                okay = okay & await doc.Close();
            }

            if (!okay)
            {
                return false;
            }

            foreach (var doc in docs)
            {
                Documents.Remove(doc);
            }

            return true;
        }



        /// <summary>
        /// Select the specific document
        /// </summary>
        /// <param name="key"></param>
        public void SelectDocument(string key)
        {
            // Takes the first document with the given key. With no match, CurrentDocument is left
            // unchanged rather than set to null.
            var doc = Documents.FirstOrDefault(item => item.Key == key);

            if (doc != null)
            {
                CurrentDocument = doc;
            }
        }


        public void RestoreLastSelectedDocument()
        {
            // If CloseDocuments never ran, the key is null and only a document with a null Key
            // would be selected.
            SelectDocument(lastSelectedDocKey);
        }




        #endregion


        #region Tool methods


        /// <summary>
        /// Gets the command to set the tool
        /// </summary>
        public ICommand SetToolModeCommand { get; private set; }
        public ICommand SetReadOnlyToolModeCommand { get; private set; }
        public Command PlaceImageCommand { get; private set; }
        public Command ChooseColorCommand { get; private set; }
        public Command PasteImageCommand { get; private set; }


        void InitTools()
        {
            // SetToolModeCommand is disabled in read-only mode, while SetReadOnlyToolModeCommand
            // is not, so tools such as Pan stay reachable when editing is blocked. Both cast the
            // command parameter straight to ToolMode.
            SetToolModeCommand = new Command(param => SetToolMode((ToolMode)param), param => !IsReadOnly);
            SetReadOnlyToolModeCommand = new Command(param => SetToolMode((ToolMode)param));
            // Placing, coloring and pasting need an image document to be current and editing to be
            // allowed.
            PlaceImageCommand = new Command(param => PlaceImage(), param => CurrentDocument is ImageDocumentModel && !IsReadOnly);
            ChooseColorCommand = new Command(param => ChooseColor(), param => CurrentDocument is ImageDocumentModel && !IsReadOnly);
            PasteImageCommand = new Command(param => PasteImage(), param => CurrentDocument is ImageDocumentModel && !IsReadOnly);
        }



        private void ChooseColor()
        {

            // The dialog starts from the color read through GetImageDocument, which is Black when
            // there is no image document.
            var priorColor = AnnotationColor;

            // System.Windows.Media.Color and System.Drawing.Color are different types, so the ARGB
            // components are copied across for the Windows Forms dialog.
            var winColor = System.Drawing.Color.FromArgb(priorColor.A, priorColor.R, priorColor.G, priorColor.B);

            var win = new System.Windows.Forms.ColorDialog() { Color = winColor };

            // The Windows Forms dialog needs a Win32 owner, so the WPF main window is wrapped. Any
            // result other than OK leaves all colors unchanged.
            if (win.ShowDialog(new WindowToWin32Window(App.Current.MainWindow)) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The chosen color is written to every image document's annotation, not just the
            // current one, so all of them stay in step.
            foreach (var item in Documents.OfType<ImageDocumentModel>())
            {
                item.Annotation.Color = Color.FromArgb(win.Color.A, win.Color.R, win.Color.G, win.Color.B);
            }
        }



        private void PasteImage()
        {
            // Does nothing unless the current document is an image document.
            var doc = CurrentDocument as ImageDocumentModel;

            if(doc == null)
            {
                return;
            }

            // A false result from the document leaves the tool mode as it was. Only a successful
            // paste switches every image document to Edit mode.
            if(!doc.PasteImage())
            {
                return;
            }
            
            SetToolMode(ToolMode.Edit);
        }



        private void PlaceImage()
        {
            // Same flow as PasteImage, but uses the document's PlaceImage. Only success switches
            // the tool mode to Edit.
            var doc = CurrentDocument as ImageDocumentModel;
            
            if (doc == null)
            {
                return;
            }

            if(!doc.PlaceImage())
            {
                return;
            }

            SetToolMode(ToolMode.Edit);
        }


        void SetToolMode(ToolMode toolMode)
        {
            // The mode is stored on each image document's annotation, so AnnotationMode later
            // reads it back from whichever image document GetImageDocument picks.
            foreach (var item in Documents.OfType<ImageDocumentModel>())
            {
                item.Annotation.Mode = toolMode;
            }

            // All ten Is*Mode properties are derived from AnnotationMode and have no setters, so
            // each needs an explicit change notice after the mode changes.
            DoPropertyChanged(() => IsRectangleMode);
            DoPropertyChanged(() => IsSolidRectangleMode);
            DoPropertyChanged(() => IsEllipseMode);
            DoPropertyChanged(() => IsSolidEllipseMode);
            DoPropertyChanged(() => IsLineMode);
            DoPropertyChanged(() => IsTextMode);
            DoPropertyChanged(() => IsPanMode);
            DoPropertyChanged(() => IsFreehandMode);
            DoPropertyChanged(() => IsSelectionBoxMode);
            DoPropertyChanged(() => IsEditMode);
        }



        /// <summary>
        /// Gets the tool mode
        /// </summary>
        public ToolMode AnnotationMode
        {
            get
            {
                // With no image document at all the mode reads as Pan, so IsPanMode is true in
                // that state.
                var doc = GetImageDocument();

                if (doc == null)
                {
                    return ToolMode.Pan;
                }

                return doc.Annotation.Mode;
            }
        }


        /// <summary>
        /// Gets the annotation color
        /// </summary>
        public System.Windows.Media.Color AnnotationColor
        {
            get
            {
                // Black is used when there is no image document to read a color from.
                var doc = GetImageDocument();

                if (doc == null)
                {
                    return System.Windows.Media.Colors.Black;
                }

                return doc.Annotation.Color;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the rectangle
        /// </summary>
        public bool IsRectangleMode
        {
            get
            {
                return AnnotationMode == ToolMode.Rectangle;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the solid rectangle
        /// </summary>
        public bool IsSolidRectangleMode
        {
            get
            {
                return AnnotationMode == ToolMode.SolidRectangle;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the ellipse
        /// </summary>
        public bool IsEllipseMode
        {
            get
            {
                return AnnotationMode == ToolMode.Ellipse;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the solid ellipse
        /// </summary>
        public bool IsSolidEllipseMode
        {
            get
            {
                return AnnotationMode == ToolMode.SolidEllipse;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the line
        /// </summary>
        public bool IsLineMode
        {
            get
            {
                return AnnotationMode == ToolMode.Line;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the text mode
        /// </summary>
        public bool IsTextMode
        {
            get
            {
                return AnnotationMode == ToolMode.Text;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the freehand mode
        /// </summary>
        public bool IsFreehandMode
        {
            get
            {
                return AnnotationMode == ToolMode.Freehand;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the pan mode
        /// </summary>
        public bool IsPanMode
        {
            get
            {
                return AnnotationMode == ToolMode.Pan;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is the selection box mode
        /// </summary>
        public bool IsSelectionBoxMode
        {
            get
            {
                return AnnotationMode == ToolMode.SelectionBox;
            }
        }


        /// <summary>
        /// Gets whether the tool mode is edit mode
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return AnnotationMode == ToolMode.Edit;
            }
        }


        /// <summary>
        /// Backing field for CanEditAnnotation; UpdateAnnotationMode sets it each time the page
        /// changes.
        /// </summary>
        bool canEditAnnotation;



        /// <summary>
        /// Gets or sets whether annotations can be edited
        /// </summary>
        public bool CanEditAnnotation
        {
            get
            {
                return canEditAnnotation;
            }
            set
            {
                // Turning editing off while in Edit mode drops every image document back to Pan,
                // so Edit mode never outlives the permission.
                canEditAnnotation = value;

                if (!canEditAnnotation && IsEditMode)
                {
                    SetToolMode(ToolMode.Pan);
                }

                DoPropertyChanged(() => CanEditAnnotation);
            }
        }

        /// <summary>
        /// Update an annotation
        /// </summary>
        public void UpdateAnnotationMode()
        {
            // Editing is allowed only when the current image document's annotation holds at least
            // one item. If the current document is not an image document, CanEditAnnotation keeps
            // its previous value.
            var doc = CurrentDocument as ImageDocumentModel;

            if (doc != null)
            {
                CanEditAnnotation = doc.Annotation.Items.Any();
            }
        }


        #endregion

        #region FaxUtil methods

        /// <summary>
        /// Gets whether fax operations are possible
        /// </summary>
        public bool CanDoFaxOperations
        {
            get
            {
                // False while a message to the source process is pending, and also whenever the
                // three source identifiers are not all set.
                return HaveFaxContext && !IsWaitingForFaxUtil;
            }
        }


        /// <summary>
        /// Gets whether the current document can be printed
        /// </summary>
        public bool CanPrint
        {
            get
            {
                // Both CanPrint and CanSave defer to the current document and are false when none
                // is selected.
                return CurrentDocument != null && CurrentDocument.CanPrint;
            }
        }


        /// <summary>
        /// Gets whether the current document can be saved
        /// </summary>
        public bool CanSave
        {
            get
            {
                return CurrentDocument != null && CurrentDocument.CanSave;
            }
        }


        /// <summary>
        /// Save command
        /// </summary>
        public Command SaveFaxCommand { get; private set; }

        /// <summary>
        /// Print command linked to the print icon on screen
        /// </summary>
        public Command PrintFaxIconCommand { get; private set; }

        /// <summary>
        /// Print command in menu
        /// </summary>
        public Command PrintFaxCommand { get; private set; }

        /// <summary>
        /// Delete Fax command
        /// </summary>
        public Command DeleteFaxCommand { get; private set; }

        /// <summary>
        /// Previous Fax command
        /// </summary>
        public Command PreviousFaxCommand { get; private set; }

        /// <summary>
        /// Next Fax command
        /// </summary>
        public Command NextFaxCommand { get; private set; }

        /// <summary>
        /// Forward to User command
        /// </summary>
        public Command ForwardToUserCommand { get; private set; }

        /// <summary>
        /// Route to User command
        /// </summary>
        public Command RouteToUserCommand { get; private set; }

        /// <summary>
        /// Forward to New Number command
        /// </summary>
        public Command ForwardToNewNumberCommand { get; private set; }

        /// <summary>
        /// Edit Fax command
        /// </summary>
        public Command EditInfoFaxCommand { get; private set; }

        /// <summary>
        /// Address Book command
        /// </summary>
        public Command AssignFromFaxCommand { get; private set; }

        /// <summary>
        /// Library command
        /// </summary>
        public Command StoreLibraryCommand { get; private set; }

        /// <summary>
        /// Forms command
        /// </summary>
        public Command StoreFormCommand { get; private set; }

        /// <summary>
        /// Signature command
        /// </summary>
        public Command StoreSignatureCommand { get; private set; }


        /// <summary>
        /// Approve command
        /// </summary>
        public Command ApproveFaxCommand { get; private set; }

        /// <summary>
        /// Disapprove command
        /// </summary>
        public Command DisapproveFaxCommand { get; private set; }

        /// <summary>
        /// Release command
        /// </summary>
        public Command ReleaseFaxCommand { get; private set; }


        /// <summary>
        /// Archive command
        /// </summary>
        public Command ArchiveCommand { get; private set; }


        /// <summary>
        /// OCR command
        /// </summary>
        public Command OcrFaxCommand { get; private set; }


        /// <summary>
        /// Show PDF command
        /// </summary>
        public Command ShowPdfCommand { get; private set; }


        /// <summary>
        /// Save Confimration command
        /// </summary>
        public Command SaveConfirmationCommand { get; private set; }
        
        /// <summary>
        /// LaunchCommand is always enabled but does nothing without a current document.
        /// LaunchExeCommand is enabled only while the registry names an executable.
        /// </summary>
        public Command LaunchCommand { get; private set; }

        public Command LaunchExeCommand { get; private set; }




       
        #endregion

        #region FaxUtil fields


        /// <summary>
        /// Index of the page last passed to SetCurrentPage. It is shared by paging and by the
        /// single-page image info.
        /// </summary>
        bool hasPdf;
        int currentPage;


        /// <summary>
        /// Gets whether has PDF
        /// </summary>
        public bool HasPdf
        {
            get
            {
                return hasPdf;
            }
            set
            {
                // The command is refreshed explicitly, so ShowPdfCommand's enabled state follows
                // the new HasPdf value.
                hasPdf = value;
                DoPropertyChanged(() => HasPdf);
                ShowPdfCommand.UpdateCanExecute();
            }
        }


        /// <summary>
        /// Gets whether a subordinate executable has been registered
        /// </summary>
        public bool HasExe
        {
            get
            {
                // The registry is read on every access, so a value written while the viewer runs
                // is picked up the next time the command's state is queried. A missing or empty
                // value means no executable.
                var regKey = RegistryUtil.MakeRemotePath(null, ExeRegKey);
                var exe = RegistryUtil.GetValue<string>(regKey, "Viewer_AppToRun", string.Empty);

                return !string.IsNullOrEmpty(exe);
            }
        }

        /// <summary>
        /// Field for the operation status
        /// </summary>
        string operationStatus;


        /// <summary>
        /// Gets the operation status
        /// </summary>
        public string OperationStatus
        {
            get
            {
                return operationStatus;
            }
            private set
            {
                operationStatus = value;
                DoPropertyChanged(() => OperationStatus);
            }
        }
        #endregion


        /// <summary>
        /// Backing field for IsWaitingForFaxUtil; it is set and cleared by SendMessageToSource and
        /// MessageReceived.
        /// </summary>
        bool isWaitingForFaxUtil;



        /// <summary>
        /// Gets whether the session is waiting for a response from FaxUtil
        /// </summary>
        public bool IsWaitingForFaxUtil
        {
            get
            {
                return isWaitingForFaxUtil;
            }
            private set
            {
                isWaitingForFaxUtil = value;
                DoPropertyChanged(() => IsWaitingForFaxUtil);
                // CanDoFaxOperations is derived from this flag, so its notice is raised together
                // with the flag's own.
                DoPropertyChanged(() => CanDoFaxOperations);
            }
        }


        void InitFax()
        {
            // Save and both print commands use CanSave and CanPrint, which in turn depend on the
            // current document.
            SaveFaxCommand = new Command(
                async param => await SaveFax(),
                param => CanSave);
            
            PrintFaxIconCommand = new Command(
                async param => await PrintIcon(),
                param => CanPrint);
            
            PrintFaxCommand = new Command(
                async param => await Print(),
                param => CanPrint);
            
            // Commands that change the fax or its data need both a full source context and a
            // writable session. Navigation, forwarding, routing and confirmation need only the
            // context.
            DeleteFaxCommand = new Command(async param => await DeleteFax(), param => HaveFaxContext && !IsReadOnly);
            PreviousFaxCommand = new Command(async param => await PreviousFax(), param => HaveFaxContext);
            NextFaxCommand = new Command(async param => await NextFax(), param => HaveFaxContext);

            // Each string is the command name sent to the source process in an RFViewerMessage.
            // The viewer does no other work for these commands.
            ForwardToUserCommand = new Command(async param => await SendMessageToSource("ForwardToUser"), param => HaveFaxContext);
            RouteToUserCommand = new Command(async param => await RouteToUser(), param => HaveFaxContext);
            ForwardToNewNumberCommand = new Command(async param => await SendMessageToSource("ForwardToNumber"), param => HaveFaxContext);
            EditInfoFaxCommand = new Command(async param => await SendMessageToSource("Edit"), param => HaveFaxContext && !IsReadOnly);
            AssignFromFaxCommand = new Command(async param => await SendMessageToSource("AssignFrom"), param => HaveFaxContext && !IsReadOnly);
            StoreLibraryCommand = new Command(async param => await SendMessageToSource("StoreLibrary"), param => HaveFaxContext && !IsReadOnly);
            StoreFormCommand = new Command(async param => await SendMessageToSource("StoreForm"), param => HaveFaxContext && !IsReadOnly);
            StoreSignatureCommand = new Command(async param => await StoreSignature(), param => HaveFaxContext && !IsReadOnly);
            ApproveFaxCommand = new Command(async param => await SendMessageToSource("Approve"), param => HaveFaxContext && !IsReadOnly);
            DisapproveFaxCommand = new Command(async param => await SendMessageToSource("Disapprove"), param => HaveFaxContext && !IsReadOnly);
            ReleaseFaxCommand = new Command(async param => await SendMessageToSource("Release"), param => HaveFaxContext && !IsReadOnly);
            OcrFaxCommand = new Command(async param => await SendMessageToSource("Ocr"), param => HaveFaxContext && !IsReadOnly);
            // The PDF command also needs HasPdf, which is set from outside this class.
            ShowPdfCommand = new Command(async param => await SendMessageToSource("ShowPdf"), param => HaveFaxContext && HasPdf);
            SaveConfirmationCommand = new Command(async param => await SendMessageToSource("ConfirmationReceipt"), param => HaveFaxContext);
            LaunchCommand = new Command(param => Launch(), param => true);
            LaunchExeCommand = new Command(param => LaunchExe(), param => HasExe);
            // Archive follows the same rule as the other commands that change the fax: context and
            // write access.
            ArchiveCommand = new Command(async param => await SendMessageToSource("Archive"), param => HaveFaxContext && !IsReadOnly);
        }

        private async Task PrintIcon()
        {
            // Without a current document the toolbar print does nothing.
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            // The registry setting decides where the toolbar print goes. The value defaults to
            // "Local" when missing.
            var choice = RegistryUtil.GetValue<string>("\\HKCU\\Software\\WelleTec Client\\FUW32", "ViewerPrintIcon", "Local");

            // Only "Server", in any letter case, routes to the document's Print. Any other value,
            // including the default, uses LocalPrint. The menu Print command always uses Print.
            if (string.Compare(choice, "Server", StringComparison.OrdinalIgnoreCase) == 0)
            {
                await doc.Print();
            }
            else
            {
                await doc.LocalPrint();
            }
        }


        private async Task Print()
        {
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            await doc.Print();
        }

        /// <summary>
        /// Launches a file
        /// </summary>
        void Launch()
        {
            // Opening the file is left to the document; without a current document nothing
            // happens.
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            doc.Launch();
        }


        /// <summary>
        /// Launches an executable file
        /// </summary>
        void LaunchExe()
        {
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            // The registry key is passed along so the document can look up the same
            // "Viewer_AppToRun" setting that HasExe checks.
            doc.LaunchExe(ExeRegKey);
        }

        #region FaxUtil file controls
        /// <summary>
        /// Moves to the previous fax
        /// </summary>
        private async Task PreviousFax()
        {
            // Waits for a reply: the busy state set in SendMessageToSource stays on until
            // MessageReceived is called.
            await SendMessageToSource("Previous", expectingResponse: true);
        }


        private async Task NextFax()
        {
            // Same as PreviousFax: the busy state stays on until MessageReceived is called.
            await SendMessageToSource("Next", expectingResponse: true);
        }

        private async Task SaveFax()
        {

            // Does nothing without a current document; otherwise saving is left to the document's
            // Save.
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            await doc.Save();
            
        }


        private async Task StoreSignature()
        {
            // Uses GetImageDocument, so it can read a selection from the first image document even
            // when a text document is current.
            var doc = GetImageDocument();

            if (doc == null)
            {
                return;
            }

            // Only the first selection rectangle among the annotation items is used. Without one,
            // the user is shown a message and nothing is sent.
            var item = doc.Annotation.Items.OfType<AnnotationSelectionRectangleModel>().FirstOrDefault();

            if (item == null)
            {
                App.Current.ShowMessage(Properties.Resources.Main_StoreSignature_NoSelection);
                return;
            }

            // Selection coordinates are in WPF units of 1/96 inch and are scaled to image pixels
            // by the image DPI. Example: X = 96 at 200 DPI gives pixel 200.
            var x = item.X / 96d * doc.Image.DpiX;
            var y = item.Y / 96d * doc.Image.DpiY;
            var width = item.Width / 96d * doc.Image.DpiX;
            var height = item.Height / 96d * doc.Image.DpiY;

            // The casts to int truncate, so pixel bounds round toward zero. The region is cut from
            // the full-size image file of the current page, not from the on-screen rendering.
            using (var sigBitmap = ImagingHelper.FullSizeImageFromSelection(
                doc.PagedImage.CurrentFileName, (int)x, (int)y, (int)width, (int)height))
            {
                using (var tempFile = FileHelper.GetTempFile())
                {
                    // The bitmap is written as a TIFF with CCITT Group 3 compression into the
                    // temporary file.
                    TiffImage.Save(sigBitmap, tempFile, System.Drawing.Imaging.EncoderValue.CompressionCCITT3);

                    // Goes straight to the application model rather than through this class's
                    // SendMessageToSource, so no busy status is shown. The temporary file's using
                    // block ends only after the awaited send returns.
                    await App.Current.Model.SendMessageToSource(new RFViewerMessage()
                    {
                        Command = "StoreSignature",
                        FileName = tempFile
                    });
                }
            }
        }


        private async Task RouteToUser()
        {
            // Routing away uses the local wrapper, so the busy state is shown. An Affirmative
            // reply shuts the whole application down.
            var result = await SendMessageToSource("RouteToUser");

            if(result == SourceMessageResult.Affirmative)
            {
                App.Current.Shutdown();
            }
        }


        private async Task DeleteFax()
        {
            // Like StoreSignature, this calls the application model directly and skips the busy
            // state. Only an Affirmative reply ends the application.
            var result = await App.Current.Model.SendMessageToSource(
                new RFViewerMessage() { Command = "Delete" });

            if(result == SourceMessageResult.Affirmative)
            {
                App.Current.Shutdown();
            }
        }


        /// <summary>
        /// Sends a message to the source process
        /// </summary>
        /// <param name="command"></param>
        /// <param name="busyMessage"></param>
        /// <returns></returns>
        public async Task<SourceMessageResult> SendMessageToSource(string command, string busyMessage = null, bool expectingResponse = false)
        {
            // The flag is raised before the send, so the fax commands gated on CanDoFaxOperations
            // are disabled during it. A null busyMessage falls back to the generic busy text.
            IsWaitingForFaxUtil = true;
       
            try
            {
                OperationStatus = busyMessage ?? Properties.Resources.OperationStatus_Busy;

                return await App.Current.Model.SendMessageToSource(new RFViewerMessage()
                {
                    Command = command
                });
            }
            finally
            {
                // When a reply is expected, status and flag are left set even if the send throws.
                // They are cleared only by MessageReceived, so each such call must be matched by
                // one.
                if (!expectingResponse)
                {
                    OperationStatus = "";
                    IsWaitingForFaxUtil = false;
                }

            }
        }

        /// <summary>
        /// Call this when a message is received from FaxUtil
        /// </summary>
        public void MessageReceived()
        {
            // Clears the state left by a send made with expectingResponse set to true. It has no
            // effect on sends that were already cleared in their finally block.
            OperationStatus = "";
            IsWaitingForFaxUtil = false;
        }






        #endregion

        #region Menu commands
        public Command SaveAsCommand { get; private set; }
        public Command LocalPrintCommand { get; private set; }
        public Command SendEmailCommand { get; private set; }
        public Command ExitCommand { get; private set; }

        #endregion


        #region Menu properties

        /// <summary>
        /// Gets whether communications with the source process is possible
        /// </summary>
        bool CanCommunicateWithSource
        {
            get
            {
                // Needs only a running source process, unlike HaveFaxContext, which also needs fax
                // and server identifiers. Always false in the designer.
                return !DesignerHelper.IsDesignMode &&
                    App.Current.Model.SourceProcess != 0;
            }
        }


        /// <summary>
        /// Determines whether all FaxUtil information is available
        /// </summary>
        public bool HaveFaxContext
        {
            get
            {
                // All three identifiers must be nonzero; zero means not supplied. In design mode
                // it is false regardless, so designer previews show these commands disabled.
                return (!DesignerHelper.IsDesignMode &&
                    App.Current.Model.SourceFax != 0 &&
                    App.Current.Model.SourceServer != 0 &&
                    App.Current.Model.SourceProcess != 0);
            }
        }

        #endregion


        #region Menu initialisation
        private void InitFile()
        {
            // Save As and Local Print need only a current document, not a source context.
            SaveAsCommand = new Command(
                async param => await SaveAs(),
                param => CurrentDocument != null);

            LocalPrintCommand = new Command(
                async param => await LocalPrint(),
                param => CurrentDocument != null);

            // The mail-client check runs each time the command's enabled state is evaluated, not
            // just once.
            SendEmailCommand = new Command(
                param => Email(),
                param => HaveFaxContext && EmailHelper.IsOutlookInstalled());

            // Exit closes the main window, which leads to the same path as a normal window close.
            ExitCommand = new Command(
                param => App.Current.MainWindow.Close(),
                param => HaveFaxContext);
        }


        private void Email()
        {
            // Mails the image document picked by GetImageDocument, passing DocumentName with it.
            // With no image document nothing happens.
            var doc = GetImageDocument();

            if (doc == null)
            {
                return;
            }

            doc.Email(DocumentName);
        }


        /// <summary>
        /// Save as
        /// </summary>
        private async Task SaveAs()
        {
            // No null check here; the command's CanExecute allows it only when CurrentDocument is
            // set.
            await CurrentDocument.SaveAs();
        }


        /// <summary>
        /// Local print
        /// </summary>
        private async Task LocalPrint()
        {
            // Unlike PrintIcon, this always uses the document's local print.
            var doc = CurrentDocument;

            if (doc == null)
            {
                return;
            }

            await doc.LocalPrint();
        }

        private ImageDocumentModel GetImageDocument()
        {
            // Falls back to the first image document in the collection when the current one is a
            // text document or null. Returns null only when there is no image document at all.
            var doc = CurrentDocument as ImageDocumentModel;

            if (doc == null)
            {
                doc = Documents.OfType<ImageDocumentModel>().FirstOrDefault();
            }

            return doc;
        }


        #endregion


        #region Drag/drop

        /// <summary>
        /// Called when files are dropped
        /// </summary>
        /// <param name="files"></param>
        /// <param name="args"></param>
        public void OnFilesDropped(string[] files, DragEventArgs args)
        {
            // Forwards the drop to the current document and then puts every image document into
            // Edit mode.
            CurrentDocument.OnFilesDropped(files, args);
            SetToolMode(ToolMode.Edit);
        }


        #endregion

        #region Help menu

        /// <summary>
        /// Image information command
        /// </summary>
        public Command ImageInfoCommand { get; private set; }

        /// <summary>
        /// Help command
        /// </summary>
        public Command HelpCommand { get; private set; }
       

        /// <summary>
        /// About command
        /// </summary>
        public Command AboutCommand { get; private set; }





        void InitHelp()
        {
            // The parameter "all" selects every page; any other value, including null, selects
            // only the current page. The command is enabled only for a real paged image, not the
            // Nil placeholder.
            ImageInfoCommand = new Command(
                param => ImageInfo((param ?? "").ToString() == "all"),
                param => FirstPagedImage != null && !(FirstPagedImage is NilPagedImageModel));

            HelpCommand = new Command(param => ShowHelp());

            // About needs only a running source process, not a full fax context.
            AboutCommand = new Command(async param => await SendMessageToSource("About"), param => CanCommunicateWithSource);
        }


        /// <summary>
        /// Shows the image information
        /// </summary>
        private void ImageInfo(bool all)
        {
            var doc = GetImageDocument();

            if (doc == null)
            {
                return;
            }

            // The model is filled before the dialog opens, and ShowDialog blocks until the window
            // closes.
            var model = new ImageInformationModel();

            var win = new ImageInformationWindow()
            {
                DataContext = model,
                Owner = TryGetWindow()
            };

            if (all)
            {
                // Page numbers shown are one-based: a page with Index 0 is reported as page 1.
                foreach (var item in doc.PagedImage.Pages)
                {
                    model.AddImage(item.GetImage(), item.Index + 1);
                }
            }
            else
            {
                // Uses the document's current image with currentPage plus one. Example: after
                // SetCurrentPage(2) it is labeled page 3.
                model.AddImage(doc.Image, currentPage + 1);
            }

            win.ShowDialog();
        }

        /// <summary>
        /// Shows help
        /// </summary>
        private void ShowHelp()
        {
            var language = RegistryUtil.GetValue<string>("\\HKCU\\Software\\WelleTec Client", "Language", "English");

            System.Windows.Forms.Help.ShowHelp(
                null,
                "file://" + Path.Combine(ProductInfo.GetBaseFolder(""), "Shared Files", language, "FaxUtil.chm"));
        }

        private void ReevaluateHelpCommands()
        {
            // ImageInfoCommand depends on FirstPagedImage, which changes when documents are added.
            ImageInfoCommand.UpdateCanExecute();
        }

        #endregion






        #region Paging commands

        /// <summary>
        /// Previous page command
        /// </summary>
        public Command PreviousPageCommand { get; private set; }

        /// <summary>
        /// Next page command
        /// </summary>
        public Command NextPageCommand { get; private set; }


        /// <summary>
        /// Rotate left command
        /// </summary>
        public Command RotateLeftCommand { get; private set; }

        /// <summary>
        /// Rotate right command
        /// </summary>
        public Command RotateRightCommand { get; private set; }

        /// <summary>
        /// Rotate flip command
        /// </summary>
        public Command RotateFlipPageCommand { get; private set; }

        /// <summary>
        /// First page command
        /// </summary>
        public Command FirstPageCommand { get; private set; }

        /// <summary>
        /// Last page command
        /// </summary>
        public Command LastPageCommand { get; private set; }

        /// <summary>
        /// Go to page command
        /// </summary>
        public Command GoToPageCommand { get; private set; }


        void InitPaging()
        {
            // Paging works from the shared currentPage, and the enabled state comes from the first
            // paged image's own CanPreviousPage and CanNextPage.
            PreviousPageCommand = new Command(param => SetCurrentPage(currentPage - 1),
                param => FirstPagedImage != null && FirstPagedImage.CanPreviousPage);

            NextPageCommand = new Command(param => SetCurrentPage(currentPage + 1),
                param => FirstPagedImage != null && FirstPagedImage.CanNextPage);

            FirstPageCommand = new Command(param => SetCurrentPage(0),
                param => FirstPagedImage != null);

            // Jumps to the last page index. Example: PageCount 5 gives index 4.
            LastPageCommand = new Command(param => SetCurrentPage(FirstPagedImage.PageCount - 1),
                param => FirstPagedImage != null);

            // Go To Page counts only body pages, so it is disabled when there are none.
            GoToPageCommand = new Command(param => GoToPage(),
                param => FirstPagedImage != null && FirstPagedImage.BodyPageCount > 0);

            // Rotation needs a paged image and write access. Left is -90 and right is +90, and the
            // parameter "all" rotates every page rather than the shared view.
            RotateLeftCommand = new Command(param => Rotate(-90, param != null && param.ToString() == "all"),
                param => FirstPagedImage != null && !IsReadOnly);

            RotateRightCommand = new Command(param => Rotate(90, param != null && param.ToString() == "all"),
                param => FirstPagedImage != null && !IsReadOnly);

            // The flip always turns the view by 180 and has no all-pages variant.
            RotateFlipPageCommand = new Command(param => Rotate(180),
                param => FirstPagedImage != null && !IsReadOnly);

        }


        private PagedImageModel FirstPagedImage
        {
            get
            {
                // Returns the paged image of the document chosen by GetImageDocument, or null when
                // there is no image document.
                var doc = GetImageDocument();

                if (doc != null)
                {
                    return doc.PagedImage;
                }

                return null;
            }
        }


        /// <summary>
        /// Gets or sets the rotation
        /// </summary>
        public double Rotation
        {
            get
            {
                // Reads from a single image document but is written to all of them, so the value
                // shown reflects GetImageDocument's pick.
                if (FirstPagedImage != null)
                {
                    return FirstPagedImage.Rotation;
                }

                return 0;
            }
            set
            {
                // Brings the value into 0 to 359 for typical steps. Example: -90 becomes 270, 450
                // becomes 90 and 360 becomes 0.
                if (value < 0)
                {
                    value = 360 + value;
                }
                else
                {
                    value = value % 360;
                }

                // The normalized value is applied to every image document, so all of them show the
                // same rotation.
                foreach (var item in Documents.OfType<ImageDocumentModel>())
                {
                    item.PagedImage.Rotation = value;
                }

                DoPropertyChanged(() => Rotation);
                ReevaluateRotationAttributes();
            }
        }


        void ReevaluateRotationAttributes()
        {
            // Each image document re-derives its own rotation-dependent values.
            foreach (var item in Documents.OfType<ImageDocumentModel>())
            {
                item.ReevaluateRotationAttributes();
            }

        }

        private void Rotate(int rotation, bool all = false)
        {

            // Every image document rotates all of its pages. The shared Rotation is then set to
            // the first paged image's rotation, which writes that value back to all documents.
            if (all)
            {
                foreach (var item in Documents.OfType<ImageDocumentModel>())
                {
                    item.PagedImage.RotateAll(rotation);
                }

                Rotation = FirstPagedImage.Rotation;
                return;
            }

            // Relative turn through the Rotation setter. Example: 270 + 90 = 360, which becomes 0.
            Rotation += rotation;
        }


        private void GoToPage()
        {
            var doc = CurrentDocument as ImageDocumentModel;

            if(doc == null)
            {
                return;
            }

            // The dialog starts at the current body page but never below 1, and is capped at the
            // body page count.
            var model = new GoToPageModel()
            {
                PageNumber = Math.Max(doc.PagedImage.CurrentBodyPage, 1),
                MaxPageNumber = doc.PagedImage.BodyPageCount
            };

            var win = new GoToPageWindow()
            {
               DataContext = model,
               Owner = TryGetWindow()
            };

            var result = win.ShowDialog();

            // ShowDialog returns bool?; only an explicit true, meaning the user confirmed, moves
            // the page.
            if (result != null && result == true)
            {
                // Converts a one-based body page number to a page index. With a coversheet at
                // index 0, body page 3 is index 3; without one it is index 2.
                SetCurrentPage(model.PageNumber - (doc.PagedImage.HasCoversheet ? 0 : 1));
            }
        }





        void SetCurrentPage(int pageIndex)
        {
            // Every image document is moved to the same index, so all documents stay on the same
            // page.
            foreach (var item in Documents.OfType<ImageDocumentModel>())
            {
                item.SetCurrentPage(pageIndex);
            }

            // currentPage is stored before the commands re-query, so the previous, next and
            // image-info commands see the new index.
            currentPage = pageIndex;

            NextPageCommand.UpdateCanExecute();
            PreviousPageCommand.UpdateCanExecute();
            // Re-checks whether the new page has annotations, which can switch Edit mode off.
            UpdateAnnotationMode();
        }

        #endregion

        #region Zoom commands


        /// <summary>
        /// Zoom in
        /// </summary>
        public Command ZoomInCommand { get; private set; }

        /// <summary>
        /// Zoom out
        /// </summary>
        public Command ZoomOutCommand { get; private set; }

        /// <summary>
        /// Zoom to fit page
        /// </summary>
        public Command ZoomToFitPageCommand { get; private set; }

        /// <summary>
        /// Zoom to fit width
        /// </summary>
        public Command ZoomToFitWidthCommand { get; private set; }

        /// <summary>
        /// Zoom to fit height
        /// </summary>
        public Command ZoomToFitHeightCommand { get; private set; }

        /// <summary>
        /// Zooms to selection
        /// </summary>
        public Command ZoomToSelectionCommand { get; private set; }

        /// <summary>
        /// Zoom to
        /// </summary>
        public Command ZoomToCommand { get; private set; }


        /// <summary>
        /// Gets the custom zoom command
        /// </summary>
        public Command ZoomToCustomCommand { get; private set; }

        /// <summary>
        /// Gets whether there is an image
        /// </summary>
        public bool HasImage
        {
            get
            {
                // Any image document counts, even one with the Nil placeholder image; all zoom
                // commands depend on this.
                return Documents.Any(doc => doc is ImageDocumentModel);
            }
        }



        void InitZoom()
        {
            // The order matters: the Zoom setter forces ZoomMode to Custom, so FitWidth must be
            // set afterwards for the window to open in fit-to-width.
            Zoom = 1;
            ZoomMode = ZoomMode.FitWidth;

            ZoomInCommand = new Command(param => ZoomIn(), param => HasImage);
            ZoomOutCommand = new Command(param => ZoomOut(), param => HasImage);
            ZoomToFitWidthCommand = new Command(param => ZoomMode = ZoomMode.FitWidth, param => HasImage);
            ZoomToFitPageCommand = new Command(param => ZoomMode = ZoomMode.FitBoth, param => HasImage);
            ZoomToFitHeightCommand = new Command(param => ZoomMode = ZoomMode.FitHeight, param => HasImage);
            ZoomToSelectionCommand = new Command(param => ZoomToSelection(), param => HasImage);
            // The parameter is a whole-number percentage string. Example: "150" gives a zoom of
            // 1.5.
            ZoomToCommand = new Command(param => Zoom = int.Parse(param.ToString()) / 100.0d, param => HasImage);
            ZoomToCustomCommand = new Command(param => ZoomToCustom(), param => HasImage);
        }


        private void ZoomToCustom()
        {
            // The dialog starts from the effective zoom as a rounded percentage. Example: 0.8333
            // shows as 83.
            var current = GetCurrentEffectiveZoom();

            var model = new CustomZoomModel()
            {
                ZoomPercentage = Math.Round(current * 100)
            };

            var win = new CustomZoomWindow()
            {
                DataContext = model,
                Owner = TryGetWindow()
            };

            var result = win.ShowDialog();

            if (result != null && result == true)
            {
                // Confirming converts the percentage back to a factor and goes through the Zoom
                // setter, so the view recenters and the mode becomes Custom.
                Zoom = model.ZoomPercentage / 100.0;
            }
        }



        private void ZoomToSelection()
        {
            var doc = CurrentDocument as ImageDocumentModel;

            if (doc == null)
            {
                return;
            }

            // The document computes the zoom that fits its selection and returns null when none is
            // possible, in which case nothing changes.
            double? zoom = doc.ZoomToSelection();

            if (!zoom.HasValue)
            {
                return;
            }

            // The zoom is applied first, and the document then scrolls so the selection comes into
            // view at the new scale.
            Zoom = zoom.Value;
            ((ImageDocumentModel)CurrentDocument).ScrollToSelection();
        }





        void ReevaluateZoomAttributes()
        {
            // Notifies both Zoom and EffectiveZoom and lets each image document recompute its own
            // zoom-dependent values.
            DoPropertyChanged(() => Zoom);
            DoPropertyChanged(() => EffectiveZoom);

            foreach (var item in Documents.OfType<ImageDocumentModel>())
            {
                item.ReevaluateZoomAttributes();
            }
        }


        /// <summary>
        /// Gets the zoom
        /// </summary>
        public double Zoom
        {
            get
            {
                return zoom;
            }
            private set
            {
                // The effective zoom is captured before the change, because AdjustScrollPosition
                // needs the old scale to find the current view center.
                var current = GetCurrentEffectiveZoom();

                this.zoom = value;
                // Any explicit zoom leaves the fit modes. The ZoomMode setter also raises the zoom
                // notices, so they fire twice here.
                ZoomMode = ZoomMode.Custom;
                ReevaluateZoomAttributes();

                // Recenters on the point that was at the center before the zoom change.
                AdjustScrollPosition(current, Zoom);
            }
        }


        /// <summary>
        /// Gets the effective zoom which may or may not be the zoom variable
        /// </summary>
        public double EffectiveZoom
        {
            get
            {
                return GetCurrentEffectiveZoom();
            }
        }


        /// <summary>
        /// Gets the current effective zoom
        /// </summary>
        /// <returns></returns>
        private double GetCurrentEffectiveZoom()
        {
            // The stored zoom is only a fallback. When an image document exists its own Zoom wins,
            // since fit modes can make it differ from the stored value.
            double current = Zoom;

            var image = GetImageDocument();

            if (image != null)
            {
                current = image.Zoom;
            }


            return current;
        }


        /// <summary>
        /// The fixed steps are stored as factors, from 0.1 up to 10.0.
        /// </summary>
        static readonly double[] zoomLevels = new double[] { 10, 15, 20, 25, 30, 40, 50, 75, 100, 150, 200, 300, 400, 500, 600, 700, 800, 900, 1000 }.Select(item => item / 100.0d).ToArray();
        

        /// <summary>
        /// Zoom in
        /// </summary>
        private void ZoomIn()
        {
            double currentZoom = GetCurrentEffectiveZoom();

            // Picks the first step strictly above the current zoom. Example: 1.0 and 1.2 both go
            // to 1.5.
            var newLevel = zoomLevels.SkipWhile(level => level <= currentZoom).FirstOrDefault();

            // FirstOrDefault yields 0 when nothing is larger, for example at 10.0, so the zoom is
            // held at the largest step.
            if (newLevel == 0)
            {
                newLevel = zoomLevels.Last();
            }

            Zoom = newLevel;
        }


        /// <summary>
        /// Zoom Out
        /// </summary>
        private void ZoomOut()
        {
            double currentZoom = GetCurrentEffectiveZoom();

            // Searches from the top for the first step strictly below the current zoom. Example:
            // 1.0 goes to 0.75 and 0.8 also goes to 0.75.
            var newLevel = zoomLevels.Reverse().SkipWhile(level => level >= currentZoom).FirstOrDefault();

            // At or below 0.1 there is no lower step, so the zoom stays at the smallest one.
            if (newLevel == 0)
            {
                newLevel = zoomLevels.First();
            }

            Zoom = newLevel;
        }


        void AdjustScrollPosition(double priorZoom, double newZoom)
        {
            var image = GetImageDocument();

            if (image == null)
            {
                return;
            }

            // The view center is found from the offset and half the view size, divided by the old
            // zoom. Example: offset 100, width 400 at zoom 1 gives center 300.
            double newViewCenterX = (image.ViewOffsetX + image.ViewWidth / 2) / priorZoom;
            double newViewCenterY = (image.ViewOffsetY + image.ViewHeight / 2) / priorZoom;

            // The new offset puts that center back in the middle at the new scale. Example: center
            // 300 at zoom 2 gives 300 - 400 / 2 / 2 = 200.
            double x = newViewCenterX - image.ViewWidth / 2 / newZoom;
            double y = newViewCenterY - image.ViewHeight / 2 / newZoom;

            image.ScrollTo(x, y);
        }

        
        /// <summary>
        /// Gets the zoom mode
        /// </summary>
        public ZoomMode ZoomMode
        {
            get
            {
                return zoomMode;
            }
            set
            {
                // The three Is*Mode flags are derived from this value, and each image document
                // re-evaluates its zoom so a fit mode takes effect at once.
                zoomMode = value;
                DoPropertyChanged(() => ZoomMode);
                DoPropertyChanged(() => IsFitToWidthMode);
                DoPropertyChanged(() => IsFitToHeightMode);
                DoPropertyChanged(() => IsFitToBothMode);
                DoPropertyChanged(() => ZoomMode);
                ReevaluateZoomAttributes();
            }
        }


        ZoomMode zoomMode;

        /// <summary>
        /// Gets whether this is the fit to width mode
        /// </summary>
        public bool IsFitToWidthMode
        {
            get
            {
                return ZoomMode == ZoomMode.FitWidth;
            }
        }


        /// <summary>
        /// Gets whether this is the fit to height mode
        /// </summary>
        public bool IsFitToHeightMode
        {
            get
            {
                return ZoomMode == ZoomMode.FitHeight;
            }
        }


        /// <summary>
        /// Gets whether this is fit to both mode
        /// </summary>
        public bool IsFitToBothMode
        {
            get
            {
                return ZoomMode == ZoomMode.FitBoth;
            }
        }



        double zoom;

        private void ReevaluateZoomCommands()
        {
            // All zoom commands depend on HasImage, so every one of them is refreshed after a
            // document is added.
            ZoomInCommand.UpdateCanExecute();
            ZoomOutCommand.UpdateCanExecute();
            ZoomToFitWidthCommand.UpdateCanExecute();
            ZoomToFitPageCommand.UpdateCanExecute();
            ZoomToFitHeightCommand.UpdateCanExecute();
            ZoomToSelectionCommand.UpdateCanExecute();
            ZoomToCommand.UpdateCanExecute();
            ZoomToCustomCommand.UpdateCanExecute();
        }
        #endregion

        /// <summary>
        /// Registry path read for the "Viewer_AppToRun" value by HasExe and passed to the document
        /// by LaunchExe.
        /// </summary>
        const string ExeRegKey = "\\HKCU\\SOFTWARE\\WELLETEC CLIENT\\";
    }
}
