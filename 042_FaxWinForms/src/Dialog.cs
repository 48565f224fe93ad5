using System.Drawing;
using System.Windows.Forms;

namespace Fax.WinForms
{
    /// <summary>
    /// A window that shows one content control filling it and an optional control bar (for
    /// example DialogBarClose or DialogBarOkCancel) along its bottom edge.
    /// </summary>
    public class Dialog : Form
    {
        private Control content;
        private Control controlBar;

        public Dialog()
        {
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The window takes the content's size plus the height of the bar.
        /// </summary>
        public Dialog(string title, Control content, Control controlBar)
            : this()
        {
            Title = title;
            var size = content.Size;
            Content = content;
            ControlBar = controlBar;
            ClientSize = new Size(size.Width, size.Height + (controlBar != null ? controlBar.PreferredSize.Height : 0));
        }

        /// <summary>
        /// The window caption.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The control that fills the window; a new one replaces the old one.
        /// </summary>
        public Control Content
        {
            get { return content; }
            set
            {
                if (content != null && content != value)
                    Controls.Remove(content);
                content = value;
                if (value == null)
                    return;
                value.Dock = DockStyle.Fill;
                if (!Controls.Contains(value))
                    Controls.Add(value);
                value.BringToFront();
            }
        }

        /// <summary>
        /// The bar along the bottom edge. A bar that is an <see cref="IDialogControlBar"/> is told
        /// when it is added to or removed from this dialog.
        /// </summary>
        public Control ControlBar
        {
            get { return controlBar; }
            set
            {
                if (controlBar != null)
                {
                    Controls.Remove(controlBar);
                    var oldBar = controlBar as IDialogControlBar;
                    if (oldBar != null)
                        oldBar.OnRemove(this);
                }
                controlBar = value;
                if (value == null)
                    return;
                value.Dock = DockStyle.Bottom;
                Controls.Add(value);
                value.SendToBack();
                var bar = value as IDialogControlBar;
                if (bar != null)
                    bar.OnAdd(this);
            }
        }
    }
}
