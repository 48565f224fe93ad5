using System.Windows;
using System.Windows.Data;

namespace Fax.XamlTools
{
    /// <summary>
    /// Shows a piece of XAML with its model in a <see cref="DialogFrame"/>, inside a
    /// <see cref="DialogClientArea"/> whose buttons accept or cancel through the model. A
    /// <see cref="ModelBase"/> model gives the window its <see cref="ModelBase.Title"/> and
    /// <see cref="ModelBase.Buttons"/>.
    /// </summary>
    public class Dialog : IDialog
    {
        private readonly DialogFrame frame;

        private Dialog(FrameworkElement content, object model)
        {
            var clientArea = new DialogClientArea { DataContext = model, ClientArea = content };
            frame = new DialogFrame { ClientArea = clientArea };
            clientArea.AcceptAction = frame.GetAcceptAction();
            clientArea.CancelAction = frame.GetCancelAction();

            var modelBase = model as ModelBase;
            if (modelBase != null)
            {
                frame.SetBinding(Window.TitleProperty, new Binding("Title") { Source = modelBase });
                clientArea.HasAccept = (modelBase.Buttons & DialogButtons.Accept) != 0;
                clientArea.HasCancel = (modelBase.Buttons & DialogButtons.Cancel) != 0;
            }
        }

        public static Dialog Create(FrameworkElement content, object model)
        {
            return new Dialog(content, model);
        }

        /// <summary>The dialog's window.</summary>
        public Window SystemWindow
        {
            get { return frame; }
        }

        public bool? Result
        {
            get { return frame.Result; }
            set { frame.Result = value; }
        }

        /// <summary>Shows the dialog modally over the owner (which may be null) and returns how it was closed.</summary>
        public bool? ShowDialog(Window owner = null)
        {
            frame.Owner = owner;
            return frame.ShowDialog();
        }
    }
}
