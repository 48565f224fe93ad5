/*
 * Starts the viewer from its command line and keeps it linked to the source process that launched
 * it. ProcessCommandLine sets the language, read-only and delete flags and the source identifiers,
 * loads image and text documents into Main, and then passes the same parsed command line to
 * ConfirmationReceipt. ReportForDuty needs the source ids that ProcessCommandLine sets, so it must
 * run after it. It hooks incoming copy-data messages, announces the viewer and starts a background
 * watcher that shuts the app down once the source process is gone. Incoming NewFax, Update and
 * Close commands replace or add documents, and SendMessageToSource stamps the server and fax ids
 * on outgoing messages. OnExit saves settings, closes documents, may tell the source to shut down,
 * and cancels the watcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Fax.Text;
using Fax.XamlTools;
using RFViewer.Properties;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Service;

namespace RFViewer.Models
{
    public class AppModel : ModelBase
    {
        /// <summary>
        /// Shared by the watcher task and OnExit; cancelling it in OnExit ends the two-second
        /// polling loop in FollowSourceToGrave.
        /// </summary>
        private readonly CancellationTokenSource cancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Separates a path from its document key in "-image" and "-text" values, e.g.
        /// "scan.tif|OCR" loads scan.tif with key "OCR".
        /// </summary>
        private readonly char[] documentNameDelimiter = { '|' };
        /// <summary>
        /// Starts true unless -dontReportForDuty is given. The watcher clears it once the source
        /// process has vanished, so OnExit then sends no Shutdown message to a dead process.
        /// </summary>
        private bool reportForDuty;

        public AppModel()
        {
            Main = new MainModel();
            ConfirmationReceipt = new ConfirmationReceiptModel();
        }

        public MainModel Main { get; private set; }
        public ConfirmationReceiptModel ConfirmationReceipt { get; private set; }

        public bool DeleteClosedDocuments { get; private set; }

        /// <summary>
        /// Any exception while parsing or loading is caught and shown as a start-up error, and the
        /// remaining steps are skipped, so documents loaded before the failure stay open.
        /// </summary>
        public async Task ProcessCommandLine(IEnumerable<string> args)
        {
            try
            {
                var cmdLine = new CommandLineBuilder(args);

                var language = cmdLine.GetValue<string>("-language", null);
                if (!string.IsNullOrWhiteSpace(language))
                {
                    SetLanguageByName(language);
                }

                if (cmdLine.GetSwitch("-deleteOnExit"))
                {
                    DeleteClosedDocuments = true;
                }

                // Kept so that ShowDiagnostics can display the command line the viewer was started
                // with.
                CommandLine = cmdLine.ToString();

                Main.IsReadOnly = cmdLine.GetSwitch("-readonly");

                var documentName = cmdLine.GetValue<string>("-title", null);
                if (documentName != null)
                {
                    // The literal token "&quote" becomes a double quote, since quotes cannot pass
                    // through a quoted command-line value.
                    documentName = documentName.Replace("&quote", "\"");
                }

                var hasCover = cmdLine.GetSwitch("-hasCover");

                // Only the first anonymous argument is opened, using the resource default name as
                // its key; any further anonymous arguments are ignored.
                IList<string> anonymousArguments = cmdLine.GetAnonymousArguments("-");
                if (anonymousArguments.Any())
                {
                    await LoadImageDocument(anonymousArguments.First(), hasCover, documentName,
                        Resources.App_DefaultImageDocumentName);
                }
                else
                {
                    // With no anonymous file the title is applied directly; otherwise
                    // LoadImageDocument has already set it.
                    Main.DocumentName = documentName;
                }

                // A default of 0 means "no source". ReportForDuty, SendMessageToSource and OnExit
                // all test these values against zero.
                SourceProcess = cmdLine.GetValue("-sourceProcess", 0);
                SourceServer = cmdLine.GetValue("-sourceServer", 0);
                SourceFax = cmdLine.GetValue("-sourceFax", 0);

                SourceFaxServer = cmdLine.GetValue<string>("-sourceFaxServer", null);
                SourceUserId = cmdLine.GetValue<string>("-sourceUserId", null);

                reportForDuty = !cmdLine.GetSwitch("-dontReportForDuty");

                // Every "-image" argument is loaded in the order given, each with its own optional
                // key after the '|' delimiter.
                var imageItems = cmdLine.GetArguments().Where(arg => arg.Name == "-image").Select(arg => arg.Value).ToArray();
                if (imageItems.Any())
                {
                    await LoadImageDocuments(imageItems, hasCover, documentName);
                }

                var textItems = cmdLine.GetArguments().Where(arg => arg.Name == "-text").Select(arg => arg.Value).ToArray();
                if (textItems.Any())
                {
                    await LoadTextDocuments(textItems);
                }

                Main.HasPdf = cmdLine.GetSwitch("-hasPDF");
                // Selects the first loaded document, or null when nothing was loaded.
                Main.CurrentDocument = Main.Documents.FirstOrDefault();

                ConfirmationReceipt.ProcessCommandLine(cmdLine);
                // Assigned after all loads, so the receipt shows the last title that
                // LoadImageDocument set.
                ConfirmationReceipt.DocumentName = Main.DocumentName;
                if (ConfirmationReceipt.ReceiptDataLoaded)
                {
                    ShowConfirmationReceipt();
                }
            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(
                    string.Format(Resources.StartUpError_Format, ExceptionFormatter.FormatUser(ex)));
            }
        }

        private void ShowConfirmationReceipt()
        {
            var window = new ConfirmationReceiptWindow
                         {
                             DataContext = ConfirmationReceipt,
                             Owner = TryGetWindow()
                         };
            window.Show();
        }

        private void SetLanguageByName(string languageName)
        {
            Thread.CurrentThread.CurrentUICulture = GetCultureInfoByLanguageName(languageName);
        }

        /// <summary>
        /// Two aliases are mapped to .NET English culture names first. All cultures are then
        /// searched for an English name equal to the requested one, ignoring case; for example
        /// "French-Canadian" becomes "French (Canada)". When nothing matches, a message is shown
        /// and the current UI culture is returned, which leaves the language unchanged.
        /// </summary>
        private static System.Globalization.CultureInfo GetCultureInfoByLanguageName(string languageName)
        {
            var langNames = new Dictionary<string, string>
                        {
                            {"French-Canadian", "French (Canada)"},
                            {"Portuguese", "Portuguese (Brazil)"},
                        };

            // The alias lookup uses the dictionary's default comparer, so it is case-sensitive,
            // unlike the culture search below.
            if (langNames.ContainsKey(languageName))
            {
                languageName = langNames[languageName];
            }

            var matchingCulture = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures)
                   .FirstOrDefault(culture => string.Compare(languageName, culture.EnglishName, StringComparison.InvariantCultureIgnoreCase) == 0);

            if (matchingCulture != null)
            {
                return matchingCulture;
            }

            App.Current.ShowMessage(
            string.Format(Resources.App_UnableToFindLanguage_Format, languageName));
            return Thread.CurrentThread.CurrentUICulture;
        }

        private async Task LoadImageDocuments(string[] items, bool hasCover, string documentName)
        {
            foreach (var item in items)
            {
                // A value with no '|' yields a null key; any parts after the second are ignored.
                var parts = item.Split(documentNameDelimiter);

                await LoadImageDocument(parts[0], hasCover, documentName, parts.Length > 1 ? parts[1] : null);
            }
        }

        private async Task LoadTextDocuments(string[] textItems)
        {
            foreach (var item in textItems)
            {
                var parts = item.Split(documentNameDelimiter);

                await LoadTextDocument(parts[0], parts.Length > 1 ? parts[1] : null);
            }
        }

        /// <summary>
        /// A blank type leaves the model's default Key. The file is loaded before it is added to
        /// Main.
        /// </summary>
        private async Task LoadTextDocument(string textFileName, string type)
        {
            var textDocModel = new TextDocumentModel();
            if (!string.IsNullOrWhiteSpace(type))
            {
                textDocModel.Key = type;
            }

            textDocModel.Load(textFileName);

            await Main.Add(textDocModel);
        }

        /// <summary>
        /// Does nothing when no source process was given. Messages are hooked and "ReportForDuty"
        /// is sent only when a source server is set and reporting isn't disabled, but the watcher
        /// starts whenever a source process exists.
        /// </summary>
        public void ReportForDuty(Window mainWindow)
        {
            if (SourceProcess != 0)
            {
                if (SourceServer != 0 && reportForDuty)
                {
                    // The handler starts SourceMessageReceived without awaiting it and returns 1
                    // at once, so the sender gets 1 whatever the later outcome.
                    CopyDataMessenger.HookReceivedMessages(mainWindow, (RFViewerMessage message) =>
                    {
                        App.Current.Model.SourceMessageReceived(message);

                        return 1;
                    });

                    this.SendMessageToSource(new RFViewerMessage { Command = "ReportForDuty" });
                }

                FollowSourceToGrave();
            }
        }

        private void FollowSourceToGrave()
        {
            // Passing the token to Task.Run as well means the task never starts if OnExit has
            // already cancelled the source.
            Task.Run(()=> FollowSourceToGrave(cancellationSource.Token),
                     cancellationSource.Token);
        }

        private void FollowSourceToGrave(CancellationToken cancellationToken)
        {
            // WaitOne returns true once cancellation is signalled, ending the loop; otherwise the
            // source process is checked every two seconds. GetProcessById throws ArgumentException
            // when no process has that id, and the using block releases the handle at once.
            while (!cancellationToken.WaitHandle.WaitOne(TimeSpan.FromSeconds(2)))
            {
                try
                {
                    using (Process.GetProcessById(SourceProcess))
                    { }
                }
                catch (ArgumentException)
                {
                    reportForDuty = false;

                    // The loop runs on a thread-pool thread, so the shutdown with exit code -1 is
                    // posted to the UI dispatcher.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { App.Current.Shutdown(-1); }));
                    break;
                }
            }
        }

        /// <summary>
        /// The special name "$nil" creates an empty NilPagedImageModel and switches zoom to Custom.
        /// The method returns true once loading finishes; load errors, such as a PagedImageModel
        /// with no pages, propagate as exceptions.
        /// </summary>
        private async Task<bool> LoadImageDocument(string fileName, bool hasCover, string documentName, string key)
        {
            var image = new ImageDocumentModel
                        {
                            Key = key,
                            Main = this.Main,
                        };

            PagedImageModel pagedImage;
            if (fileName == "$nil")
            {
                pagedImage = new NilPagedImageModel();
                Main.ZoomMode = ZoomMode.Custom;
            }
            else
            {
                pagedImage = new PagedImageModel(fileName);
            }

            if (hasCover)
            {
                pagedImage.HasCoversheet = true;
            }

            image.Load(pagedImage);

            await Main.Add(image);

            // Runs after every load, so the last call decides the name, and a null documentName
            // clears it.
            Main.DocumentName = documentName;

            return true;
        }

        /// <summary>
        /// Returns false only when Main.CloseDocuments returns false, which callers treat as a
        /// cancelled close.
        /// </summary>
        private async Task<bool> CloseDocuments()
        {
            var keepClosing = await Main.CloseDocuments();
            if (!keepClosing)
            {
                return false;
            }

            return true;
        }

        public int SourceServer { get; private set; }
        public int SourceFax { get; private set; }
        public int SourceProcess { get; private set; }
        public string SourceUserId { get; private set; }

        public string SourceFaxServer { get; set; }
        public string CommandLine { get; private set; }

        /// <summary>
        /// Every failure, including a missing source process, is shown to the user and yields
        /// SourceMessageResult.None.
        /// </summary>
        public async Task<SourceMessageResult> SendMessageToSource(RFViewerMessage message)
        {
            try
            {
                if (SourceProcess == 0)
                {
                    throw new InvalidOperationException("The source process was not specified.");
                }

                // Version, server and fax ids are written onto every outgoing message, replacing
                // any values the caller set.
                message.nVersion = 1;
                message.iServer = SourceServer;
                message.iFax = SourceFax;

                var currentDocument = Main.CurrentDocument as ImageDocumentModel;
                if (currentDocument != null)
                {
                    // HasCover is filled only when the current document is an image; otherwise the
                    // caller's value is kept.
                    message.HasCover = currentDocument.PagedImage.HasCoversheet;
                }

                var mainWindowHandle = (new WindowInteropHelper(App.Current.MainWindow)).Handle;

                // For any command not in this list, the source's main window is brought to the
                // foreground before the message is sent.
                var nonProcessMessages = new[] { "Previous", "Next", "Save", "SaveWithHistory", "SaveAs", "ReportForDuty", "GetHistory", "ShowPdf", "ConfirmationReceipt", "AssignFrom", "Print" };
                if (!nonProcessMessages.Contains(message.Command))
                {
                    using (var process = Process.GetProcessById(SourceProcess))
                    {
                        WelleTec.Tools.Apps.SetForegroundWindow(process.MainWindowHandle);
                    }
                }

                // SendStruct runs on the thread pool so the UI thread isn't blocked; its integer
                // reply is cast to SourceMessageResult.
                var value = await Task.Run(() => CopyDataMessenger.SendStruct(SourceProcess, message, mainWindowHandle, 0));

                var noHideMessages = new[] { "ConfirmationReceipt" };
                // Afterwards the viewer takes focus again, except after "ConfirmationReceipt",
                // which leaves the source window in front.
                if (!noHideMessages.Contains(message.Command))
                {
                    App.Current.MainWindow?.Activate();
                }

                return (SourceMessageResult)value;

            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(string.Format(Resources.App_UnableToCommunicateWithFaxUtil_Format, ExceptionFormatter.FormatUser(ex)));
            }

            return await Task.FromResult(SourceMessageResult.None);
        }

        /// <summary>
        /// Settings are saved before closing documents, so they are kept even if the close is
        /// cancelled. Shutdown is sent only when closing went ahead, all three source ids are
        /// non-zero, reporting is still active and a main window exists to supply the handle. The
        /// caller uses the returned flag to decide whether to exit.
        /// </summary>
        public async Task<bool> OnExit()
        {
            Settings.Default.Save();

            var keepExiting = await CloseDocuments();

            if (keepExiting)
            {
                if (SourceProcess != 0
                    && SourceServer != 0
                    && SourceFax != 0
                    && reportForDuty
                    && App.Current.MainWindow != null)
                {
                    await SendMessageToSource(new RFViewerMessage { Command = "Shutdown" });
                }
            }

            if (DeleteClosedDocuments)
            {
                ConfirmationReceipt.DeleteFiles();
            }

            cancellationSource.Cancel();

            return keepExiting;
        }

        /// <summary>
        /// Returns 1 when a command was handled, 2 when NewFax was cancelled or a load failed, and
        /// 0 for an unknown command or an error shown to the user.
        /// </summary>
        private async Task<int> SourceMessageReceived(RFViewerMessage msg)
        {
            try
            {
                switch (msg.Command)
                {
                    case "NewFax":
                        try
                        {
                            // If closing the current documents is declined, the
                            // UserCancelledException below turns this into result 2.
                            var keepClosing = await CloseDocuments();
                            if (!keepClosing)
                            {
                                throw new UserCancelledException();
                            }

                            // A .txt file loads as a text document keyed "Message"; anything else
                            // loads as an image keyed by the message's DocTypeName.
                            if (msg.FileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                            {
                                await LoadTextDocument(msg.FileName, "Message");
                            }
                            else
                            {
                                var success = await LoadImageDocument(msg.FileName, msg.HasCover, msg.DocumentName, msg.DocTypeName);
                                if (!success)
                                {
                                    return 2;
                                }
                            }

                            // Each companion document from the previous fax is removed before its
                            // optional replacement loads, so none of them carries over.
                            await Main.RemoveDocument("Enhanced Image");
                            if (!string.IsNullOrWhiteSpace(msg.EnhancedFileName))
                            {
                                var success = await LoadImageDocument(msg.EnhancedFileName, msg.HasCover, msg.DocumentName, "Enhanced Image");
                                if (!success)
                                {
                                    return 2;
                                }
                            }

                            await Main.RemoveDocument("OCR");
                            if (!string.IsNullOrWhiteSpace(msg.OcrDataFile))
                            {
                                await LoadTextDocument(msg.OcrDataFile, "OCR");
                            }

                            await Main.RemoveDocument("History");
                            if (!string.IsNullOrWhiteSpace(msg.HistoryFile))
                            {
                                await LoadTextDocument(msg.HistoryFile, "History");
                            }

                            Main.HasPdf = msg.HasPdf;

                            Main.IsReadOnly = msg.IsReadOnly;
                            // Later outgoing messages then carry the new fax's id.
                            this.SourceFax = msg.iFax;

                            // The previously chosen tab is restored when possible, with the first
                            // document as fallback.
                            Main.RestoreLastSelectedDocument();
                            if (Main.CurrentDocument == null)
                            {
                                Main.CurrentDocument = Main.Documents.FirstOrDefault();
                            }
                            Main.MessageReceived();

                            return 1;
                        }
                        catch (UserCancelledException)
                        {
                            return 2;
                        }

                    case "Update":
                        await LoadDocument(msg);
                        if (Main.CurrentDocument == null)
                        {
                            Main.CurrentDocument = Main.Documents.FirstOrDefault();
                        }
                        return 1;

                    case "Close":
                        App.Current.Shutdown();
                        return 1;
                }
            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(
                    string.Format(Resources.App_ErrorProcessingMessage_Format, ExceptionFormatter.FormatUser(ex)));
            }

            return 0;
        }

        /// <summary>
        /// Only the types OCR and History (text) and Image and Enhanced Image (image) load
        /// anything; any other DocTypeName only updates the read-only flag.
        /// </summary>
        private async Task LoadDocument(RFViewerMessage msg)
        {
            Main.IsReadOnly = msg.IsReadOnly;

            switch (msg.DocTypeName)
            {
                case "OCR":
                case "History":
                    await LoadTextDocument(msg.FileName, msg.DocTypeName);
                    break;

                case "Image":
                case "Enhanced Image":
                    await LoadImageDocument(msg.FileName, msg.HasCover, msg.DocumentName, msg.DocTypeName);
                    break;
            }
        }

        /// <summary>
        /// When no document is open, only the first dropped file is opened, as an image whose
        /// document name is its full path and whose key is its file name, e.g. C:\scans\a.tif gets
        /// key "a.tif". Otherwise the drop is passed to Main.OnFilesDropped.
        /// </summary>
        public async Task DropFiles(string[] files, DragEventArgs e)
        {
            if (files.Length != 0 && !Main.Documents.Any())
            {
                var success = await LoadImageDocument(files.First(), false, files.First(), Path.GetFileName(files.First()));
                if (success)
                {
                    Main.CurrentDocument = Main.Documents.FirstOrDefault();
                }
            }
            else
            {
                Main.OnFilesDropped(files, e);
            }
        }

        public void ShowDiagnostics(Window owner)
        {
            var diags = new DiagnosticsModel
                        {
                            CommandLine = App.Current.Model.CommandLine
                        };
            var window = new DiagnosticsWindow
                         {
                             DataContext = diags,
                             Owner = owner ?? App.Current.MainWindow
                         };
            window.ShowDialog();            
        }

    }
}
