/*
 * Shows the six fax profile defaults held by RfClientConfiguration as labelled text boxes in a
 * two-column table and, when OK is clicked, copies every box back into that configuration and
 * saves it. AddRow must run before the buttons are added, because the table fills its cells in the
 * order controls are added. Cancel closes without writing anything.
 */
using System.Windows.Forms;
using Fax.Localization;

namespace RFeDocsOMExtender
{
    /// <summary>
    /// Edits the defaults that NewProfileDoc gives the profile of an imported fax (form, application,
    /// names and types of received and sent faxes) and saves them for this user on OK.
    /// </summary>
    internal class ConfigureFaxForm : Form
    {
        /// <summary>
        /// Read once, when the form is built, to fill the boxes; the OK handler writes into this
        /// same object before saving it.
        /// </summary>
        private readonly RfClientConfiguration config = new RfClientConfiguration();
        /// <summary>
        /// With two columns, each AddRow call puts its label in the first cell of a row and its box
        /// in the second; OK and Cancel then share the last row.
        /// </summary>
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

        public ConfigureFaxForm()
        {
            Text = new LocalizedString(GetType(), "Title", "Fax Profile Defaults");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The row order here is the order shown on screen; a null setting appears as an empty
            // box.
            var form = AddRow("Form", "Form:", config.FormName);
            var app = AddRow("App", "Application:", config.AppName);
            var receivedName = AddRow("ReceivedFaxName", "Received fax name:", config.ReceivedFaxName);
            var receivedType = AddRow("ReceivedFaxType", "Received fax type:", config.ReceivedFaxType);
            var sentName = AddRow("SentFaxName", "Sent fax name:", config.SentFaxName);
            var sentType = AddRow("SentFaxType", "Sent fax type:", config.SentFaxType);

            var ok = new Button { Text = new LocalizedString(GetType(), "OK", "OK"), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = new LocalizedString(GetType(), "Cancel", "Cancel"), DialogResult = DialogResult.Cancel };
            // The button also has DialogResult OK, so this handler runs and saves before the
            // dialog closes.
            ok.Click += delegate
            {
                config.FormName = form.Text;
                config.AppName = app.Text;
                config.ReceivedFaxName = receivedName.Text;
                config.ReceivedFaxType = receivedType.Text;
                config.SentFaxName = sentName.Text;
                config.SentFaxType = sentType.Text;
                config.Save();
            };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            // Enter triggers OK and so saves; Esc triggers Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private TextBox AddRow(string key, string label, string value)
        {
            var box = new TextBox { Text = value ?? string.Empty, Width = 200 };
            // The key selects the localized label text, and the English label is used when there
            // is none.
            table.Controls.Add(new Label { Text = new LocalizedString(GetType(), key, label), AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(box);
            return box;
        }
    }
}
