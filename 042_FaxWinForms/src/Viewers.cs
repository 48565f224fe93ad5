using System;
using System.Drawing;
using System.Windows.Forms;

namespace Fax.WinForms
{
    /// <summary>
    /// A property grid showing the properties of <see cref="ItemOfInterest"/>, which can be edited.
    /// </summary>
    public class PropertyViewer : PropertyGrid
    {
        public object ItemOfInterest
        {
            get { return SelectedObject; }
            set { SelectedObject = value; }
        }
    }

    /// <summary>
    /// A dialog with a <see cref="PropertyViewer"/> and a Close bar.
    /// </summary>
    public class PropertyViewerDialog : Dialog
    {
        private readonly PropertyViewer viewer = new PropertyViewer { Name = "viewer" };

        public PropertyViewerDialog()
        {
            Content = viewer;
            ControlBar = new DialogBarClose();
            ClientSize = new Size(360, 480);
            StartPosition = FormStartPosition.CenterParent;
        }

        public object ItemOfInterest
        {
            get { return viewer.ItemOfInterest; }
            set { viewer.ItemOfInterest = value; }
        }
    }

    /// <summary>
    /// A dialog showing a text read-only, with a Close bar.
    /// </summary>
    public class StringViewer : Dialog
    {
        private readonly TextBox text = new TextBox
        {
            Name = "text", Multiline = true, ReadOnly = true, WordWrap = false,
            ScrollBars = ScrollBars.Both, BackColor = SystemColors.Window
        };

        public StringViewer()
        {
            Content = text;
            ControlBar = new DialogBarClose();
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
        }

        public string String
        {
            get { return text.Text; }
            set { text.Text = value; }
        }
    }

    /// <summary>
    /// A <see cref="StringViewer"/> showing an exception with its inner exceptions and stack traces.
    /// </summary>
    public class ExceptionViewer : StringViewer
    {
        private Exception exception;

        public Exception Exception
        {
            get { return exception; }
            set
            {
                exception = value;
                String = value == null ? string.Empty : value.ToString();
            }
        }
    }

    /// <summary>
    /// A dialog with a <see cref="ProfileExecutionsListView"/> of the application's profiler and a Close bar.
    /// </summary>
    public class ProfileExecutionsDialog : Dialog
    {
        public ProfileExecutionsDialog()
            : base("Profile Executions", new ProfileExecutionsListView { Name = "executions", Size = new Size(640, 360) }, new DialogBarClose())
        {
        }
    }
}
