/*
 * Wraps one text file on disk. Load records the path and reads the file's content into Text. Save
 * as, launch and delete all act on that path, so Load must run first. Name shows a localized label
 * for the known keys.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using RFViewer.Properties;

namespace RFViewer.Models
{
    /// <summary>A text document (the message, OCR text or history of a fax) read from a file.</summary>
    public class TextDocumentModel : DocumentModel
    {
        private string fileName;
        private string text;

        public string FileName => fileName;

        public string Text
        {
            get { return text; }
            private set { text = value; DoPropertyChanged(() => Text); }
        }

        public override string Name
        {
            get
            {
                switch (Key)
                {
                    case "Message": return Resources.TextDocument_Message_Name;
                    case "OCR": return Resources.TextDocument_Ocr_Name;
                    case "History": return Resources.TextDocument_History_Name;
                    // For any other key, the key itself is shown. When there is no key, the file
                    // name is shown instead, so "C:\x\notes.txt" appears as "notes.txt".
                    default: return Key ?? Path.GetFileName(fileName);
                }
            }
        }

        /// <summary>Reads the file; without a byte order mark it is taken as the system's ANSI code page.</summary>
        public void Load(string textFileName)
        {
            fileName = textFileName;
            Text = File.ReadAllText(textFileName, Encoding.Default);
        }

        public override string StatusInfo1 => fileName;

        protected override Task OnSaveAs()
        {
            var dialog = new SaveFileDialog
            {
                Filter = string.Join("|", Resources.SaveText_Filter_TextFiles, Resources.SaveText_Filter_AllFiles),
                FileName = Path.GetFileName(fileName)
            };
            if (dialog.ShowDialog(App.Current.MainWindow) == true)
            {
                // Copies the file on disk rather than writing Text, overwriting a file already at
                // the chosen target.
                File.Copy(fileName, dialog.FileName, true);
            }
            // Returns an already completed task, because nothing here is asynchronous.
            return Task.FromResult(0);
        }

        protected override void OnLaunch()
        {
            Process.Start(fileName);
        }

        protected override void OnDelete()
        {
            File.Delete(fileName);
        }
    }
}
