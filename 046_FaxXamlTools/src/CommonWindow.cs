using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>
    /// The base of the suite's dialog windows (see <see cref="DialogFrame"/>). Setting
    /// <see cref="Result"/> closes the window while it is shown.
    /// </summary>
    public class CommonWindow : Window, IDialog
    {
        private bool? result;
        private bool isModal;

        /// <summary>
        /// Whether dialog contents are localized automatically (see <see cref="Localization.AutomaticProperty"/>)
        /// when they do not say otherwise.
        /// </summary>
        public static bool DefaultLocalizationEnabled { get; set; } = true;

        public CommonWindow()
            : this(false)
        {
        }

        public CommonWindow(bool asToolWindow)
        {
            if (asToolWindow)
                WindowStyle = WindowStyle.ToolWindow;
        }

        /// <summary>
        /// The result set through this property, or else the window's <see cref="Window.DialogResult"/>.
        /// </summary>
        public bool? Result
        {
            get { return result ?? DialogResult; }
            set
            {
                result = value;
                if (!IsVisible)
                    return;
                if (isModal)
                    DialogResult = value;
                else
                    Close();
            }
        }

        /// <summary>Shows the window modally and returns how it was closed.</summary>
        public new bool? ShowDialog()
        {
            isModal = true;
            try
            {
                return base.ShowDialog();
            }
            finally
            {
                isModal = false;
            }
        }
    }
}
