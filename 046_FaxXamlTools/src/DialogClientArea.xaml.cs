using System;
using System.Threading.Tasks;
using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>Interaction logic for DialogClientArea.xaml</summary>
    [System.Windows.Markup.ContentProperty("ClientArea")]
    public partial class DialogClientArea : IDialogClientArea
    {
        #region DependencyProperty Fields

        #region ClientArea

        /// <summary>Identifies the <see cref="ClientArea"/> dependency property.</summary>
        public static readonly DependencyProperty ClientAreaProperty =
            DependencyProperty.Register("ClientArea", typeof(FrameworkElement), typeof(DialogClientArea),
                new PropertyMetadata(null, (d, e) => ((DialogClientArea)d).ClientAreaChanged(e.OldValue as FrameworkElement, e.NewValue as FrameworkElement)));
       
        #endregion
        #endregion
        #region Constructors

        /// <summary>Creates a new <see cref="DialogClientArea"/> instance.</summary>
        public DialogClientArea()
        {
            // InitializeComponent must run first because the property setters below write straight
            // to the named buttons.
            InitializeComponent();
            // Both buttons start visible with the default localized captions; callers may override
            // these after construction.
            HasAccept = true;
            AcceptContent = DialogStrings.Ok;
            HasCancel = true;
            CancelContent = DialogStrings.Cancel;
            // Setup is deferred to Loaded because DataContext, and so DialogModel, is usually not
            // yet inherited in the constructor.
            Loaded += LoadedHandler;
        }

        #endregion

        #region Methods

        #region Eventhandler

        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself so that reloading the control, for example after
            // re-parenting, does not bind or initialize the model twice.
            Loaded -= LoadedHandler;
            // With neither button visible the whole panel is collapsed so its margins do not
            // reserve an empty row.
            if (!HasAccept && !HasCancel)
            {
                ButtonPanel.Visibility = Visibility.Collapsed;
            }
            if (HasAccept && DialogModel != null)
            {
                // The binding path is relative to the inherited DataContext, which is the model
                // here, so the button is enabled only while the model reports IsReady.
                AcceptButton.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("IsReady"));
            }
            if (HasCancel && DialogModel != null)
            {
                CancelButton.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("IsReady"));
            }
            // Model initialization is skipped in the designer so design-time data contexts are not
            // run.
            if (!DesignerHelper.IsDesignMode)
            {
                if (DialogModel != null)
                {
                    // The model receives the hosted content, not this control, for its
                    // initialization.
                    DialogModel.Initialize(ClientArea);
                }
                else
                {
                    InitializeNonConformingModel();
                }
            }
        }

        #endregion

        #region InitializeNonConformingModel

        /// <summary>Initialize non conforming model.</summary>
        protected virtual void InitializeNonConformingModel()
        {
        }

        #endregion

        #region IDialogClientArea Closing.

        /// <summary>Notifies the dialog control that it is closing.</summary>
        /// <param name="reason">
        /// The <see cref="bool"/> indicating how the dialog is closing
        /// true means click OK; 
        /// false means clicking Cancel; 
        /// null means closing window via title X.
        /// </param>
        async Task IDialogClientArea.Closing(bool? reason)
        {
            // Only an explicit true accepts; false and null (title-bar close) both go to the
            // cancel path with the original reason.
            if (reason ?? false)
            {
                await Accept();
            }
            else
            {
                await Cancel(reason);
            }
        }

        #endregion

        #region ClientAreaChanged

        /// <summary>
        /// The old content is detached before the new content is shown so it no longer keeps its
        /// DataContext or layout state.
        /// </summary>
        private void ClientAreaChanged(FrameworkElement oldValue, FrameworkElement newValue)
        {
            if (oldValue != null)
            {
                ReleaseContent(oldValue);
            }
            // Automatic localization is applied only when the content has not set it locally, so
            // an explicit setting on the content wins over the window default.
            if (newValue != null && newValue.ReadLocalValue(Localization.AutomaticProperty) == DependencyProperty.UnsetValue)
            {
                Localization.SetAutomatic(newValue, CommonWindow.DefaultLocalizationEnabled);
            }
            Presenter.Content = newValue;
        }

        #endregion

        #region ReleaseContent

        /// <summary>Releases the content area back to the caller.</summary>
        public void ReleaseContent()
        {
            // The content is captured before clearing because clearing triggers ClientAreaChanged,
            // which also releases the old value.
            var content = ClientArea;
            ClientArea = null;
            if (content != null)
            {
                ReleaseContent(content);
            }
            // ClearValue removes the local null entry so the property reverts to its default
            // rather than keeping an explicit local null.
            if (ReadLocalValue(ClientAreaProperty) != DependencyProperty.UnsetValue)
            {
                ClearValue(ClientAreaProperty);
            }
        }

        /// <summary>
        /// Content must not be null; callers check this before calling.
        /// </summary>
        private static void ReleaseContent(FrameworkElement content)
        {
            // Measuring and arranging to zero size drops cached layout so the element can be
            // re-hosted elsewhere.
            content.DataContext = null;
            content.InvalidateMeasure();
            content.Measure(new Size(0, 0));
            content.Arrange(new Rect(0, 0, 0, 0));
        }

        #endregion

        #region AcceptButtonClick

        /// <summary>
        /// async void is required for an event handler; exceptions thrown from Accept are raised on
        /// the dispatcher.
        /// </summary>
        private async void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            await Accept();
        }

        #endregion

        #region CancelButtonClick

        private async void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // A button click is an explicit cancel, so false is passed, which tells the model true
            // for Cancel.
            await Cancel(false);
        }

        #endregion

        #region Accept

        /// <summary>Initiates and accept call for the dialog.</summary>
        /// <returns>A <see cref="Task{TResult}"/> so callers can await the completion of this method.</returns>
        private async Task<bool> Accept()
        {
            // Focusing the accept button first moves focus away from the current input so pending
            // bindings that update on lost focus are pushed before the model validates.
            if (HasAccept)
            {
                AcceptButton.Focus();
            }
            bool accept;
            // Without a conforming model the dialog always accepts.
            if (DialogModel != null)
            {
                accept = await DialogModel.Accept();
            }
            else
            {
                accept = true;
            }
            // AcceptAction runs only after the model approves; a declined accept leaves the dialog
            // open. It is called without a null check, so it must be set.
            if (accept)
            {
                ((IDialogClientArea)this).AcceptAction();
            }
            return accept;
        }

        #endregion

        #region Cancel

        /// <summary>Initiates and cancel call for the dialog.</summary>
        /// <returns>A <see cref="Task"/> so callers can await the completion of this method.</returns>
        private async Task Cancel(bool? reason)
        {
            if (DialogModel != null)
            {
                // reason false gives true, null gives false, so the model can tell an explicit
                // cancel from a title-bar close; true never reaches here from Closing.
                await DialogModel.Cancel(!reason ?? false);
            }
            ((IDialogClientArea)this).CancelAction();
        }

        #endregion

        #endregion

        #region Properties
        /// <summary>Gets or sets a <see cref="bool"/> indicating whether the dialog will accept.</summary>
        /// <value>A <see cref="bool"/> equal to <see langword="true"/> if the dialog will accept; otherwise, <see langword="false"/>.</value>
        public bool HasAccept
        {
            get
            {
                // Visibility is the only storage for this flag, so hiding the button externally
                // also changes HasAccept.
                return AcceptButton.Visibility == Visibility.Visible;
            }
            set
            {
                AcceptButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>Gets or sets a <see cref="bool"/> indicating whether the dialog will cancel.</summary>
        /// <value>A <see cref="bool"/> equal to <see langword="true"/> if the dialog will cancel; otherwise, <see langword="false"/>.</value>
        public bool HasCancel
        {
            get
            {
                return CancelButton.Visibility == Visibility.Visible;
            }
            set
            {
                CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets an <see cref="object"/> that represents the content of the "OK" button.
        /// </summary>
        /// <returns>An <see cref="object"/> that represents the content of the "OK" button.</returns>
        public object AcceptContent
        {
            get
            {
                return AcceptButton.Content;
            }
            set
            {
                AcceptButton.Content = value;
            }
        }

        /// <summary>
        /// Gets or sets an <see cref="object"/> that represents the content of the "Cancel" button.
        /// </summary>
        /// <returns>An <see cref="object"/> that represents the content of the "Cancel" button.</returns>
        public object CancelContent
        {
            get
            {
                return CancelButton.Content;
            }
            set
            {
                CancelButton.Content = value;
            }
        }

        /// <summary>Gets or sets the <see cref="FrameworkElement"/> whose content is presented in the dialog.</summary>
        /// <returns>The <see cref="FrameworkElement"/> whose content is presented in the dialog.</returns>
        public FrameworkElement ClientArea
        {
            get
            {
                return (FrameworkElement)GetValue(ClientAreaProperty);
            }
            set
            {
                SetValue(ClientAreaProperty, value);
            }
        }

        /// <summary>Gets or sets a <see cref="bool"/> indicating whether the dialog scrolls.</summary>
        /// <value>A <see cref="bool"/> equal to <see langword="true"/> if the dialog scrolls; otherwise, <see langword="false"/>.</value>
        public bool ScrollableClientArea
        {
            get
            {
                // Only the vertical scroll bar is controlled; horizontal scrolling stays disabled
                // as set in the XAML.
                return ScrollView.VerticalScrollBarVisibility != System.Windows.Controls.ScrollBarVisibility.Disabled;
            }
            set
            {
                ScrollView.VerticalScrollBarVisibility = value ? System.Windows.Controls.ScrollBarVisibility.Auto : System.Windows.Controls.ScrollBarVisibility.Disabled;
            }
        }

        /// <summary>Gets or sets the <see cref="Action" /> that is invoked once the dialog has been accepted.</summary>
        /// <value>The <see cref="Action" /> that is invoked once the dialog has been accepted.</value>
        public Action AcceptAction { get; set; }

        /// <summary>Gets or sets the <see cref="Action" /> that is invoked once the dialog has been cancelled.</summary>
        /// <value>The <see cref="Action" /> that is invoked once the dialog has been cancelled.</value>
        public Action CancelAction { get; set; }

        /// <summary>Gets ths <see cref="IDialogModel"/> implemented by the model, otherwise <see langword="null"/>.</summary>
        private IDialogModel DialogModel
        {
            get
            {
                // DialogModel is null whenever the DataContext does not implement IDialogModel,
                // which selects the non-conforming paths.
                return DataContext as IDialogModel;
            }
        }

        #endregion
    }
}
