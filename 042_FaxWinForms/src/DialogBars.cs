using System;
using System.Windows.Forms;

namespace Fax.WinForms
{
    /// <summary>
    /// A dialog bar with one Close button, which is also the dialog's cancel (Escape) button.
    /// </summary>
    public class DialogBarClose : FlowLayoutPanel, IDialogControlBar
    {
        private readonly Button close = new Button { Name = "close", Text = "Close" };

        public DialogBarClose()
        {
            FlowDirection = FlowDirection.RightToLeft;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(close);
            close.Click += CloseClick;
        }

        private void CloseClick(object sender, EventArgs e)
        {
            var form = FindForm();
            if (form != null)
                form.Close();
        }

        public void OnAdd(Dialog dialog)
        {
            dialog.CancelButton = close;
        }

        public void OnRemove(Dialog dialog)
        {
            if (dialog.CancelButton == close)
                dialog.CancelButton = null;
        }
    }

    /// <summary>
    /// A dialog bar with OK and Cancel buttons, which become the dialog's accept and cancel
    /// buttons and close a modal dialog with DialogResult.OK or DialogResult.Cancel.
    /// </summary>
    public class DialogBarOkCancel : FlowLayoutPanel, IDialogControlBar
    {
        private readonly Button ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button cancel = new Button { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        public DialogBarOkCancel()
        {
            FlowDirection = FlowDirection.RightToLeft;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(cancel);
            Controls.Add(ok);
        }

        public void OnAdd(Dialog dialog)
        {
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
        }

        public void OnRemove(Dialog dialog)
        {
            if (dialog.AcceptButton == ok)
                dialog.AcceptButton = null;
            if (dialog.CancelButton == cancel)
                dialog.CancelButton = null;
        }
    }
}
