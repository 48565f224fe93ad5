/*
 * Hosts a multi-page wizard: a panel shows the current page inside a page frame, and a strip along
 * the bottom holds Back, Next, Cancel and a hidden Debug button. Each button click passes through
 * a reentrancy guard, then lets the current page validate and veto before the sequencer is asked
 * for the next page, given the result of the current one. On each page change the old page is
 * ended and a cached frame for the new page is swapped in. The frame's PageAdding and PageAdded
 * events reset the buttons and begin the page, then PageChanged is raised. A null next page ends
 * the wizard and disables the control, and any exception thrown by a button action shows an error
 * box and ends it too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Text;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI.Wizard
{
    /// <summary>
    /// Standard Wizard.
    /// </summary>
    public class WizardControl : UserControl, IWizardButtons
    {
        /// <summary>
        /// The sequencer is created only here, so the other constructors chain to this one to get
        /// it.
        /// </summary>
        public WizardControl()
        {
            InitializeComponent();
            sequencer = new WizardSequencer();
        }
        public WizardControl(WizardSequence startingSequence) : this()
        {
            this.startingSequence = startingSequence;
        }
        /// <summary>
        /// standardPageFrameType is used only when a page names no CustomFrameType of its own. It
        /// must be WizardPageFrame or a subclass with a public parameterless constructor, because
        /// GetFrame creates it through Activator.
        /// </summary>
        public WizardControl(WizardSequence startingSequence, Type standardPageFrameType) : this()
        {
            this.startingSequence = startingSequence;
            this.standardPageFrameType = standardPageFrameType;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The page panel fills the control, and the navigation panel is docked to the bottom at 40
        /// pixels high. The captions set here become the default button texts that OnLoad captures.
        /// The Debug button stays hidden until DebugMode and ShowDebugButtonInDebugMode are both
        /// true.
        /// </summary>
        private void InitializeComponent()
        {
            buttonBack = new Button();
            buttonNext = new Button();
            buttonCancel = new Button();
            panelPageFrame = new Panel();
            panelNavigation = new Panel();
            link = new LinkLabel();
            buttonDebug = new Button();
            panelNavigation.SuspendLayout();
            SuspendLayout();
            // 
            // buttonBack
            // 
            buttonBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonBack.Location = new Point(319, 9);
            buttonBack.Name = "buttonBack";
            buttonBack.Size = new Size(83, 23);
            buttonBack.TabIndex = 2;
            buttonBack.Text = "< &Back";
            buttonBack.Click += buttonBack_Click;
            // 
            // buttonNext
            // 
            buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonNext.Location = new Point(408, 9);
            buttonNext.Name = "buttonNext";
            buttonNext.Size = new Size(83, 23);
            buttonNext.TabIndex = 3;
            buttonNext.Text = "&Next >";
            buttonNext.Click += buttonNext_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Location = new Point(211, 9);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(83, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "&Cancel";
            buttonCancel.Click += buttonCancel_Click;
            // 
            // panelPageFrame
            // 
            panelPageFrame.AutoSize = true;
            panelPageFrame.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelPageFrame.BackColor = Color.Transparent;
            panelPageFrame.Dock = DockStyle.Fill;
            panelPageFrame.Location = new Point(0, 0);
            panelPageFrame.Name = "panelPageFrame";
            panelPageFrame.Size = new Size(500, 48);
            panelPageFrame.TabIndex = 0;
            // 
            // panelNavigation
            // 
            panelNavigation.Controls.Add(link);
            panelNavigation.Controls.Add(buttonDebug);
            panelNavigation.Controls.Add(buttonCancel);
            panelNavigation.Controls.Add(buttonNext);
            panelNavigation.Controls.Add(buttonBack);
            panelNavigation.Dock = DockStyle.Bottom;
            panelNavigation.Location = new Point(0, 48);
            panelNavigation.MinimumSize = new Size(300, 40);
            panelNavigation.Name = "panelNavigation";
            panelNavigation.Size = new Size(500, 40);
            panelNavigation.TabIndex = 1;
            // 
            // link
            // 
            link.ActiveLinkColor = Color.Black;
            link.AutoSize = true;
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.LinkColor = Color.FromArgb(85, 123, 198);
            link.Location = new Point(8, 14);
            link.Name = "link";
            link.Size = new Size(41, 13);
            link.TabIndex = 4;
            link.TabStop = true;
            link.Text = "version";
            link.TextAlign = ContentAlignment.MiddleLeft;
            link.VisitedLinkColor = Color.FromArgb(85, 123, 198);
            // 
            // buttonDebug
            // 
            buttonDebug.Location = new Point(158, 9);
            buttonDebug.Name = "buttonDebug";
            buttonDebug.Size = new Size(47, 23);
            buttonDebug.TabIndex = 0;
            buttonDebug.Text = "Debug";
            buttonDebug.UseVisualStyleBackColor = true;
            buttonDebug.Visible = false;
            buttonDebug.Click += buttonDebug_Click;
            // 
            // WizardControl
            // 
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(panelPageFrame);
            Controls.Add(panelNavigation);
            MinimumSize = new Size(500, 88);
            Name = "WizardControl";
            Size = new Size(500, 88);
            panelNavigation.ResumeLayout(false);
            panelNavigation.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        /// <summary>
        /// Nothing runs in the designer. At runtime the button captions are captured first, because
        /// the first page's PageAdding reset, triggered by UpdateSequencer below, copies them back
        /// onto the buttons.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                // An empty custom text falls back to the designer caption, so with the empty
                // defaults ResetValuesBetweenPages restores "&Next >", "< &Back" and "&Cancel".
                if (string.IsNullOrEmpty(customNextText))
                    customNextText = buttonNext.Text;
                if (string.IsNullOrEmpty(customBackText))
                    customBackText = buttonBack.Text;
                if (string.IsNullOrEmpty(customCancelText))
                    customCancelText = buttonCancel.Text;
                if (string.IsNullOrEmpty(customDebugText))
                    customDebugText = buttonDebug.Text;
                buttonDebug.Text = customDebugText;
                
                // The sequencer is started only once, so a second OnLoad does not restart the
                // wizard. WizardResult.None asks it for the first page without reporting a result.
                if(!sequencer.IsStarted)
                {
                    if (startingSequence == null)
                        throw new Exception("Attempted to start wizard without a starting sequence.");
                    sequencer.Start(this, startingSequence);
                    UpdateSequencer(WizardResult.None, null);
                }
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Validation runs on Back only when ValidateOnBack is set. Either PageValidate or the
        /// page's Back handler can set Cancel to keep the user on the page, and the sequencer moves
        /// only if neither does.
        /// </summary>
        private void DoBack()
        {
            WizardCancelableEventArgs args = new WizardCancelableEventArgs();
            if (validateOnBack)
                CurrentPage.PageValidate(args);
            if (!args.Cancel)
            {
                CurrentPage.Back(args);
                if (!args.Cancel)
                    UpdateSequencer(WizardResult.Back, null);
            }
        }
        /// <summary>
        /// Next always validates first; the page's Next handler runs only if validation passed, and
        /// either one can block the move by setting Cancel.
        /// </summary>
        private void DoNext()
        {
            WizardCancelableEventArgs args = new WizardCancelableEventArgs();
            CurrentPage.PageValidate(args);
            if (!args.Cancel)
            {
                CurrentPage.Next(args);
                if (!args.Cancel)
                    UpdateSequencer(WizardResult.Next, null);
            }
        }
        /// <summary>
        /// Returns true if the wizard is now cancelled or had already ended, and false if
        /// cancelling is disabled or the page or the user refused.
        /// </summary>
        public bool Cancel()
        {
            return Cancel(false);
        }
        /// <summary>
        /// forceCancel skips the EnableCancel check, ignores a veto from the page, and skips the
        /// confirmation prompt. The non-short-circuit | still evaluates both sides, and the page's
        /// Cancel handler is still called.
        /// </summary>
        public bool Cancel(bool forceCancel)
        {
            bool canceled = false;
            if (!IsEnded)
            {
                if (EnableCancel | forceCancel)
                {
                    WizardCancelableEventArgs args = new WizardCancelableEventArgs();
                    if (CurrentPage != null)
                        CurrentPage.Cancel(args);
                    if (!args.Cancel | forceCancel)
                    {
                        // Confirmation is asked only when ConfirmCancellation is on, the cancel is
                        // not forced, and the current page does not set
                        // SuppressConfirmCancellation.
                        if (confirmCancellation && !forceCancel)
                        {
                            bool supress = (CurrentPage != null) && CurrentPage.SuppressConfirmCancellation;
                            if (!supress)
                                ConfirmCancel(args);
                        }
                        if (!args.Cancel | forceCancel)
                        {
                            // Cancelling goes through the sequencer like any other move, passing a
                            // WizardCancelledException with WizardResult.None. The wizard ends
                            // once the sequencer returns no further page.
                            UpdateSequencer(WizardResult.None, new WizardCancelledException());
                            canceled = true;
                        }
                    }
                }
            }
            else
            {
                canceled = true;
            }
            return canceled;
        }

        /// <summary>
        /// Optional replacement for the built-in Yes/No message box; it receives the same args and
        /// vetoes the cancel by setting Cancel.
        /// </summary>
        WizardCancellationConfirmationHandler cancellationConfirmationHandler;

        public WizardCancellationConfirmationHandler CancellationConfirmationHandler
        {
            get { return cancellationConfirmationHandler; }
            set { cancellationConfirmationHandler = value; }
        }

        /// <summary>
        /// With no handler set, the user is asked with localized text, and answering No sets Cancel
        /// so the caller keeps the wizard running.
        /// </summary>
        void ConfirmCancel(WizardCancelableEventArgs args)
        {
            if (cancellationConfirmationHandler == null)
            {
                string msg, title;
                msg = loc.Get("ConfirmCancelText", "Are you sure you want to cancel the Wizard?");
                title = loc.Get("ConfirmCancelTitle", "Cancel Wizard");
                if (MessageBoxPlus.Show(this, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.No)
                    args.Cancel = true;
            }
            else
            {
                cancellationConfirmationHandler(args);
            }
        }

        /// <summary>
        /// The old page is captured before moving so PageChanged can report both pages. PageEnd
        /// runs before the sequencer picks the next page, and the new page is shown before
        /// PageChanged fires.
        /// </summary>
        private void UpdateSequencer(WizardResult currentPageResult, Exception exception)
        {
            IWizardPage lastPage = CurrentPage;
            if (CurrentPage != null)
                CurrentPage.PageEnd();
            IWizardPage page = sequencer.MoveNext(currentPageResult, exception);
            
            ChangeCurrentPage(page);
            OnPageChanged(new WizardPageChangedEventArgs(lastPage, currentPageResult, exception, page));
            
            // A null page from the sequencer means the sequence is finished, including after a
            // cancellation.
            if (page == null)
                End();
        }
        /// <summary>
        /// Disabling the whole control blocks the buttons and the page area. alreadyEnded makes
        /// IsEnded true, so Cancel turns into a no-op.
        /// </summary>
        private void End()
        {
            alreadyEnded = true;
            Enabled = false;
            OnEnded(EventArgs.Empty);
        }

        /// <summary>
        /// Frames are looked up by type: the page's CustomFrameType if it has one, otherwise the
        /// standard type. Because GetFrame caches by type, consecutive pages with the same frame
        /// type share one frame instance.
        /// </summary>
        private void ChangeCurrentPage(IWizardPage newPage)
        {
            WizardPageFrame newFrame = (newPage != null && newPage.CustomFrameType != null) ? GetFrame(newPage.CustomFrameType) : null;
            if (newFrame == null)
                newFrame = GetFrame(standardPageFrameType);
            if(newFrame != null)
            {
                newFrame.ShowBounds = showBounds;
            }
            // When the frame does not change, or there is no page, only the frame's Page is
            // replaced; its event handlers stay attached from when it was installed.
            if(currentPageFrame == newFrame || newPage == null)
            {
                CurrentPage = newPage;
                return;
            }
            panelPageFrame.SuspendLayout();
            // The outgoing frame is emptied and unsubscribed before removal, so its later events
            // no longer reset buttons or begin pages here. It stays in the frames cache for reuse.
            if(currentPageFrame != null)
            {
                currentPageFrame.Page = null;
                currentPageFrame.PageAdding -= currentPageFrame_PageAdding;
                currentPageFrame.PageAdded -= currentPageFrame_PageAdded;
                panelPageFrame.Controls.Remove(currentPageFrame);
            }
            currentPageFrame = newFrame;
            if (currentPageFrame != null)
            {
                currentPageFrame.SuspendLayout();
                currentPageFrame.Dock = DockStyle.Fill;
                panelPageFrame.Controls.Add(currentPageFrame);
                currentPageFrame.ResumeLayout();
                // Handlers are attached before Page is assigned, so PageAdding and PageAdded
                // raised by that assignment reach this control.
                currentPageFrame.PageAdding += currentPageFrame_PageAdding;
                currentPageFrame.PageAdded += currentPageFrame_PageAdded;
                currentPageFrame.Page = newPage;
                currentPageFrame.Focus();
            }
            panelPageFrame.ResumeLayout();
        }

        /// <summary>
        /// CurrentPage reads through the frame, so by now it is the page just added, and it begins
        /// with this control as its buttons.
        /// </summary>
        void currentPageFrame_PageAdded(object sender, EventArgs e)
        {
            CurrentPage.PageBegin(this);
        }

        /// <summary>
        /// Runs before each page is added, so every page starts from default captions with Back and
        /// Next disabled.
        /// </summary>
        void currentPageFrame_PageAdding(object sender, EventArgs e)
        {
            ResetValuesBetweenPages();
        }

        /// <summary>
        /// Shows the formatted exception in a localized error box, then ends the wizard directly
        /// through End rather than the sequencer. No PageChanged is raised for this.
        /// </summary>
        private void UnhandledException(Exception e)
        {
            string title = loc.Get("UnhandledExceptionTitle", "Wizard Error");
            string text = loc.Get("UnhandledExceptionText", "{0}\n\nThe wizard cannot continue and must be closed.");
            text = String.Format(text, Strings.FormatException(e));
            MessageBoxPlus.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            End();
        }

        /// <summary>
        /// The cast matches because GetFrame creates and caches a frame of exactly the requested
        /// type.
        /// </summary>
        public T GetFrame<T>() where T : WizardPageFrame
        {
            return (T)GetFrame(typeof(T));
        }
        /// <summary>
        /// Creates a frame on first request for a type and returns the same instance afterwards, so
        /// a frame's state carries over between pages that use it.
        /// </summary>
        public WizardPageFrame GetFrame(Type frameType)
        {
            WizardPageFrame frame;
            if (!frames.TryGetValue(frameType, out frame))
            {
                frame = (WizardPageFrame)Activator.CreateInstance(frameType);
                frames.Add(frameType, frame);
            }
            return frame;
        }

        /// <summary>
        /// Back and Next are left disabled, so a page that wants them must enable them itself, for
        /// example in PageBegin. Enabled = true undoes ButtonsEnabled = false set by an earlier
        /// page.
        /// </summary>
        public void ResetValuesBetweenPages()
        {
            NextText = customNextText;
            BackText = customBackText;
            CancelText = customCancelText;
            EnableBack = false;
            EnableNext = false;
            Enabled = true;
        }

        [Browsable(true), Category("Action"), Description("Occurs when the current page has changed; the new page can be the same as the previous page.")]
        public event WizardPageChangingEventHandler PageChanged;
        /// <summary>
        /// The handler is copied to a local so a concurrent unsubscribe cannot null it between the
        /// check and the call.
        /// </summary>
        protected virtual void OnPageChanged(WizardPageChangedEventArgs args)
        {
            WizardPageChangingEventHandler handler = PageChanged;
            if (handler != null)
                handler(this, args);
        }
        [Browsable(true), Category("Action"), Description("Occurs when the wizard has ended.")]
        public event EventHandler Ended;
        protected virtual void OnEnded(EventArgs args)
        {
            EventHandler handler = Ended;
            if (handler != null)
                handler(this, args);
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEnded
        {
            get { return alreadyEnded; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool WasCancelled
        {
            // True only when Error is a WizardCancelledException or a derived type; any other
            // error, or none, gives false.
            get { return Error is WizardCancelledException; }
        }
        /// <summary>
        /// PerformClick raises Click only on an enabled button, so the button is enabled first.
        /// This lets code drive navigation even when the page has disabled the button, and the
        /// enabling is not undone here.
        /// </summary>
        public void PerformClickBack()
        {
            buttonBack.Enabled = true;
            buttonBack.PerformClick();
        }
        public void PerformClickNext()
        {
            buttonNext.Enabled = true;
            buttonNext.PerformClick();
        }
        public void PerformClickCancel()
        {
            buttonCancel.Enabled = true;
            buttonCancel.PerformClick();
        }
        protected void OnDebugButtonClicked(EventArgs args)
        {
            EventHandler handler = DebugButtonClicked;
            if (handler != null)
                handler(this, args);
        }
        [Browsable(true), Category("Action"), Description("Occurs when the Debug button has been clicked.")]
        public event EventHandler DebugButtonClicked;
        /// <summary>
        /// The event is raised and the Debug button's visibility updated only when the value
        /// actually changes.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DebugMode
        {
            get { return debugMode; }
            set
            {
                if(debugMode != value)
                {
                    debugMode = value;
                    OnDebugModeChanged(EventArgs.Empty);
                    buttonDebug.Visible = debugMode && showDebugButtonInDebugMode;
                }
            }
        }
        protected void OnDebugModeChanged(EventArgs args)
        {
            EventHandler handler = DebugModeChanged;
            if (handler != null)
                handler(this, args);
        }
        [Browsable(true), Category("Property Changed"), Description("Occurs when the DebugMode property has changed.")]
        public event EventHandler DebugModeChanged;
        /// <summary>
        /// Expose the real Next and Cancel buttons, for example for a form's AcceptButton and
        /// CancelButton.
        /// </summary>
        public Button GetAcceptButton() { return buttonNext; }
        public Button GetCancelButton() { return buttonCancel; }
        [Browsable(true), Category("Behavior"), Description("Whether to show the debug button when DebugMode is true."), DefaultValue(true)]
        public bool ShowDebugButtonInDebugMode { get { return showDebugButtonInDebugMode; } set { showDebugButtonInDebugMode = value; } }
        [Browsable(true), Category("Appearance"), Description("Text for the Debug button."), DefaultValue("")]
        public string CustomDebugText { get { return customDebugText; } set { customDebugText = value; } }
        [Browsable(true), Category("Behavior"), Description("Whether to validate when moving back a page."), DefaultValue(false)]
        public bool ValidateOnBack { [DebuggerStepThrough] get { return validateOnBack; } [DebuggerStepThrough] set { validateOnBack = value; } }
        [Browsable(true), Category("Behavior"), Description("Whether to confirm cancellation requests with the user."), DefaultValue(false)]
        public bool ConfirmCancellation { [DebuggerStepThrough] get { return confirmCancellation; } [DebuggerStepThrough] set { confirmCancellation = value; } }
        [Browsable(true), Category("Appearance"), Description("Standard text for the Back button."), DefaultValue("")]
        protected string CustomBackText { [DebuggerStepThrough] get { return customBackText; } [DebuggerStepThrough] set { customBackText = value; } }
        [Browsable(true), Category("Appearance"), Description("Standard text for the Next button."), DefaultValue("")]
        protected string CustomNextText { [DebuggerStepThrough] get { return customNextText; } [DebuggerStepThrough] set { customNextText = value; } }
        [Browsable(true), Category("Appearance"), Description("Standard text for the Cancel button."), DefaultValue("")]
        protected string CustomCancelText { [DebuggerStepThrough] get { return customCancelText; } [DebuggerStepThrough] set { customCancelText = value; } }
        /// <summary>
        /// The control itself implements IWizardButtons, so pages drive these same buttons.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWizardButtons CurrentButtons { [DebuggerStepThrough] get { return this; } }
        /// <summary>
        /// There is no separate page field; the current page is whatever the current frame holds,
        /// and null when no frame is installed.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWizardPage CurrentPage 
        { 
            [DebuggerStepThrough]
            get 
            {
                if (currentPageFrame == null)
                    return null;
                return currentPageFrame.Page;
            }
            [DebuggerStepThrough]
            private set
            {
                // Setting a page with no frame throws, while setting null with no frame does
                // nothing.
                if (currentPageFrame == null && value != null)
                    throw new Exception("Cannot set page when no page frame exists.");
                if (currentPageFrame != null)
                    currentPageFrame.Page = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Exception Error { [DebuggerStepThrough] get { return error; } [DebuggerStepThrough] internal set { error = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardSequence StartingSequence { [DebuggerStepThrough] get { return startingSequence; } [DebuggerStepThrough] internal set { startingSequence = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowNext { [DebuggerStepThrough] get { return buttonNext.Visible; } [DebuggerStepThrough] set { buttonNext.Visible = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowBack { [DebuggerStepThrough] get { return buttonBack.Visible; } [DebuggerStepThrough] set { buttonBack.Visible = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCancel { [DebuggerStepThrough] get { return buttonCancel.Visible; } [DebuggerStepThrough] set { buttonCancel.Visible = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EnableBack { [DebuggerStepThrough] get { return buttonBack.Enabled; } [DebuggerStepThrough] set { buttonBack.Enabled = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EnableNext { [DebuggerStepThrough] get { return buttonNext.Enabled; } [DebuggerStepThrough] set { buttonNext.Enabled = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EnableCancel { [DebuggerStepThrough] get { return buttonCancel.Enabled; } [DebuggerStepThrough] set { buttonCancel.Enabled = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string NextText { [DebuggerStepThrough] get { return buttonNext.Text; } [DebuggerStepThrough] set { buttonNext.Text = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string BackText { [DebuggerStepThrough] get { return buttonBack.Text; } [DebuggerStepThrough] set { buttonBack.Text = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CancelText { [DebuggerStepThrough] get { return buttonCancel.Text; } [DebuggerStepThrough] set { buttonCancel.Text = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image BackButtonImage { [DebuggerStepThrough] get { return buttonBack.BackgroundImage; } [DebuggerStepThrough] set { buttonBack.BackgroundImage = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image NextButtonImage { [DebuggerStepThrough] get { return buttonNext.BackgroundImage; } [DebuggerStepThrough] set { buttonNext.BackgroundImage = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image CancelButtonImage { [DebuggerStepThrough] get { return buttonCancel.BackgroundImage; } [DebuggerStepThrough] set { buttonCancel.BackgroundImage = value; } }
        /// <summary>
        /// Toggles the whole control, so it disables the page area as well as the buttons until
        /// ResetValuesBetweenPages runs for the next page.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ButtonsEnabled { [DebuggerStepThrough] get { return this.Enabled; } [DebuggerStepThrough] set { this.Enabled = value; } }
        [Browsable(true), Category("Appearance"), Description("Title text, which the parent container is responsible for displaying."), DefaultValue("")]
        public string Title
        {
            [DebuggerStepThrough] get { return title; }
            [DebuggerStepThrough]
            set
            {
                // TitleChanged is raised on every assignment, even when the value is unchanged.
                title = value;
                OnTitleChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// The setter accepts WizardPageFrame itself or any subclass and throws
        /// ArgumentOutOfRangeException for other types. The change applies from the next frame
        /// lookup on.
        /// </summary>
        [Browsable(true), Category("Appearance"), Description("The WizardPageFrame class which will be used."), DefaultValue(typeof(BasicWizardPageFrame))]
        public Type StandardPageFrameType
        {
            get { return standardPageFrameType; }
            set
            {
                if (value != typeof(WizardPageFrame) && !value.IsSubclassOf(typeof(WizardPageFrame)))
                    throw new ArgumentOutOfRangeException("value", "Must be of type WizardPageFrame or a derived class.");
                standardPageFrameType = value;
            }
        }
        protected void OnTitleChanged(EventArgs args)
        {
            EventHandler handler = TitleChanged;
            if (handler != null)
                handler(this, args);
        }
        [Browsable(true), Category("Property Changed"), Description("Occurs when the Title property has changed.")]
        public event EventHandler TitleChanged;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowBounds
        {
            get { return showBounds; }
            set
            {
                // The value is also copied onto each frame chosen later in ChangeCurrentPage, so
                // cached frames pick up changes made while they were not shown.
                showBounds = value;
                if (currentPageFrame != null)
                    currentPageFrame.ShowBounds = showBounds;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LinkEnabled { [DebuggerStepThrough] get { return link.Enabled; } [DebuggerStepThrough] set { link.Enabled = value; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LinkText { [DebuggerStepThrough] get { return link.Text; } [DebuggerStepThrough] set { link.Text = value; } }
        /// <summary>
        /// Forwards to the LinkLabel's plain Click event, so subscribers receive EventArgs rather
        /// than LinkLabelLinkClickedEventArgs.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event EventHandler LinkClicked { add { link.Click += value; } remove { link.Click -= value; } }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            RunButtonEvent(DoNext);
        }
        private void buttonBack_Click(object sender, EventArgs e)
        {
            RunButtonEvent(DoBack);
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The lambda discards Cancel's bool result so the call fits Action.
            RunButtonEvent(() => Cancel());
        }
        private void buttonDebug_Click(object sender, EventArgs e)
        {
            RunButtonEvent(() => OnDebugButtonClicked(EventArgs.Empty));
        }

        /// <summary>
        /// The counter catches a button event that starts while another is still running. For
        /// example, the outer click raises it to 1; a nested click raises it to 2, logs a warning
        /// and returns; finally brings it back to 1.
        /// </summary>
        private void RunButtonEvent(Action action)
        {
            try
            {
                detectReentrantEvents++;
                if (detectReentrantEvents > 1)
                {
                    EzTrace.WizardTrace.Warning(ButtonEventReentrancyMessage);
                    return;
                }
                action();
            }
            catch (Exception ex)
            {
                // Any exception from a page, the sequencer or a handler ends the wizard after
                // showing the error, rather than reaching the message loop.
                UnhandledException(ex);
            }
            finally
            {
                // The decrement runs on every path, including the early return for reentrancy, so
                // the count stays balanced.
                detectReentrantEvents--;
            }
        }

        private IContainer components;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonCancel;
        /// <summary>
        /// Protected internal so derived or same-assembly code can reach the page area.
        /// </summary>
        protected internal Panel panelPageFrame;
        private Panel panelNavigation;
        private Button buttonDebug;
        private LinkLabel link;

        private readonly WizardSequencer sequencer;
        private WizardSequence startingSequence;
        private Exception error;
        private bool alreadyEnded = false;
        private bool debugMode = false;
        /// <summary>
        /// The nesting depth of RunButtonEvent; it is 0 when no button action is running.
        /// </summary>
        private int detectReentrantEvents;
        private bool showBounds;

        /// <summary>
        /// The frame installed in panelPageFrame, or null before the first page.
        /// </summary>
        private WizardPageFrame currentPageFrame;
        private Type standardPageFrameType = DefaultStandardPageFrameType;
        /// <summary>
        /// Holds one frame instance per frame type, created on first request.
        /// </summary>
        private readonly Dictionary<Type, WizardPageFrame> frames = new Dictionary<Type, WizardPageFrame>();
        private string customNextText = DefaultCustomNextText;
        private string customBackText = DefaultCustomBackText;
        private string customCancelText = DefaultCustomCancelText;
        private string customDebugText = DefaultCustomDebugText;
        private bool validateOnBack = DefaultValidateOnBack;
        private bool confirmCancellation = DefaultConfirmCancellation;
        private bool showDebugButtonInDebugMode = DefaultShowDebugButtonInDebugMode;
        private string title = DefaultTitle;

        #region Localization
        /// <summary>
        /// A single localizer shared by all instances, used for the confirmation and error message
        /// texts.
        /// </summary>
        static private readonly Localizer loc = new Localizer();
        #endregion
        #region Default Values
        private const string DefaultTitle = "";
        private const string DefaultCustomNextText = "";
        private const string DefaultCustomBackText = "";
        private const string DefaultCustomCancelText = "";
        /// <summary>
        /// The empty defaults make OnLoad take the designer button captions.
        /// </summary>
        private const string DefaultCustomDebugText = "";
        private const bool DefaultConfirmCancellation = false;
        private const bool DefaultShowDebugButtonInDebugMode = true;
        private const bool DefaultValidateOnBack = false;
        private static readonly Type DefaultStandardPageFrameType = typeof(BasicWizardPageFrame);
        #endregion

        /// <summary>
        /// Logged through the wizard trace when RunButtonEvent detects a nested button event.
        /// </summary>
        private const string ButtonEventReentrancyMessage = "A wizard button event occurred while a previous event was being processed. A likely cause of this problem is calling Application.DoEvents from within a wizard button event handler, which includes all WizardSequence-related code.";
    }
}
