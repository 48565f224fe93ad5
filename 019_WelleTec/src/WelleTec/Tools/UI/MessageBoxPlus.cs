/*
 * Shows a message box with an optional icon, a collapsible details pane, one to three buttons and
 * an optional "do not show again" check box whose answer can be saved in the registry. The static
 * Show and ShowDetails overloads all end in ShowFullControl, which fills an instance and calls its
 * Show. Show checks for a saved answer, then runs Setup, which configures buttons, icon, details
 * and check box and forces a layout. OnLayout then calls UpdateFormSize to fit the form to the
 * measured text, using size fields measured in the constructor and adjusted by Setup and each
 * details toggle.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace WelleTec.Tools.UI {
    public class MessageBoxPlus : Dialog {
        private static readonly Localizer loc = new Localizer();

        public enum FlashModes {
            Always,
            OnlyIfErrorIcon,
            Never
        }
        public enum TaskbarModes {
            Always,
            IfNoOwner,
            Never
        }
        [Flags]
        public enum SupressModes {
            NoSupression = 0,
            DefaultSupressed = 1,
            DefaultNotSupressed = 2,
            RememberUserChoice = 0x01000000,
            OverrideSavedChoice = 0x02000000,
            Supressed = 0x04000000,
        }

        /// <summary>
        /// Registry key under which each message's saved answer is stored; the value name comes
        /// from GetSupressionKey.
        /// </summary>
        private const string c_strSupressionRegPath = @"\HKCU\Software\WelleTec\Tools\UI\MessageBox\Supression";

        /// <summary>
        /// These three statics are shared by every instance and apply to boxes set up after they
        /// change.
        /// </summary>
        private static TaskbarModes taskbarMode = TaskbarModes.IfNoOwner;
        private static int iMaxMessageBoxWidth = 475;
        /// <summary>
        /// Only the text area's height is limited by this: Setup subtracts the chrome height from
        /// it, and UpdateFormSize caps the form's width but not its height.
        /// </summary>
        private static int iMaxMessageBoxHeight = 620;

        private IWin32Window _owner;
        private MessageBoxButtons _buttons;
        private MessageBoxIcon _icon;
        private MessageBoxDefaultButton _defaultButton;
        private string _message = "";
        private string _caption = "";
        private string _details = "";
        private bool _expandDetails;
        private SupressModes _supression;
        private bool _semiModal;
        private string _button1Text;
        private string _button2Text;
        private string _button3Text;

        /// <summary>
        /// Form size minus the message text area: window borders, margins, and later the icon
        /// column and details pane. Setup and SetDetailsState add to and subtract from these.
        /// </summary>
        private int iNonMessageWidth;
        private int iNonMessageHeight;
        private readonly int iButtonHorzSpacing;
        private int iMaxTextWidth;
        private int iMaxTextHeight;
        private readonly int iDetailExpansionHeight;
        private readonly int iSpaceBelowMessage;
        private readonly int iSpaceBelowDetails;
        /// <summary>
        /// Set by SetupButtons to 1, 2 or 3 and used by UpdateFormSize to center that many buttons.
        /// </summary>
        private int iNumButtons;

        private bool bIconEnabled = true;
        private bool bDetailsEnabled = true;
        /// <summary>
        /// Starts true because the designer layout has the details pane expanded; ToggleDetails
        /// flips it.
        /// </summary>
        private bool bDetailsExpanded = true;

        /// <summary>
        /// Stays false while InitializeComponent runs, so layouts raised by the designer code skip
        /// UpdateFormSize before the size fields below are measured.
        /// </summary>
        private readonly bool bSafeToLayout;
        private Icon iconReal;

        public static int MaxWidth {
            get { return MessageBoxPlus.iMaxMessageBoxWidth; }
            set { MessageBoxPlus.iMaxMessageBoxWidth = value; }
        }

        public static int MaxHeight {
            get { return MessageBoxPlus.iMaxMessageBoxHeight; }
            set { MessageBoxPlus.iMaxMessageBoxHeight = value; }
        }

        public static TaskbarModes TaskBarMode {
            get { return MessageBoxPlus.taskbarMode; }
            set { MessageBoxPlus.taskbarMode = value; }
        }

        /// <summary>
        /// Measures fixed spacing from the designer layout so later sizing can work in terms of
        /// message size alone.
        /// </summary>
        public MessageBoxPlus() {
            InitializeComponent();

            // At designer sizes the message span is panelMessage.Right 382 minus panelIcon.Left
            // 12, which is 370, so the width is the border width plus 396 - 370 = 26 pixels of
            // margin.
            iNonMessageWidth = Width - ClientSize.Width + (ClientSize.Width - (panelMessage.Right - panelIcon.Left));
            // The vertical span runs from panelMessage.Top 12 to panelDetails.Bottom 371, which is
            // 359, leaving 432 - 359 = 73 pixels plus the border height.
            iNonMessageHeight = Height - ClientSize.Height + (ClientSize.Height - (panelDetails.Bottom - panelMessage.Top));

            // Designer values give 149 - (71 + 72) = 6 pixels between buttons.
            iButtonHorzSpacing = (button2.Left - button1.Right);

            // The details pane's height less its toggle button is what collapsing removes: 247 -
            // 23 = 224.
            iDetailExpansionHeight = (panelDetails.Height - buttonDetails.Height);

            // Designer gaps: 124 - 116 = 8 below the message and 377 - 371 = 6 below the details
            // pane.
            iSpaceBelowMessage = (panelDetails.Top - panelMessage.Bottom);
            iSpaceBelowDetails = (panelButtons.Top - panelDetails.Bottom);

            bSafeToLayout = true;

            AutoLocalize = false;
        }

        #region Exposed members

        public IWin32Window WindowOwner { get { return _owner; } set { _owner = value; } }

        public string Message { get { return _message; } set { _message = value; } }
        public string Caption { get { return _caption; } set { _caption = value; } }
        public MessageBoxButtons Buttons { get { return _buttons; } set { _buttons = value; } }
        public MessageBoxIcon Icon { get { return _icon; } set { _icon = value; } }
        public MessageBoxDefaultButton DefaultButton { get { return _defaultButton; } set { _defaultButton = value; } }
        public string Details { get { return _details; } set { _details = value; } }
        public bool ExpandDetails { get { return _expandDetails; } set { _expandDetails = value; } }
        public SupressModes Suppression { get { return _supression; } set { _supression = value; } }
        public bool SemiModal { get { return _semiModal; } set { _semiModal = value; } }

        public string Button1Text { get { return _button1Text; } set { _button1Text = value; } }
        public string Button2Text { get { return _button2Text; } set { _button2Text = value; } }
        public string Button3Text { get { return _button3Text; } set { _button3Text = value; } }

        /// <summary>
        /// Returns the saved answer without showing anything when one exists; otherwise shows the
        /// form and returns the button's DialogResult.
        /// </summary>
        public DialogResult Show() {
            DialogResult result = DialogResult.None;

            // A stored value of None, or a missing value, falls through to showing the dialog.
            if ((_supression & SupressModes.RememberUserChoice) > 0 && (_supression & SupressModes.OverrideSavedChoice) == 0) {
                result = RegistryUtil.GetValue<DialogResult>(c_strSupressionRegPath, GetSupressionKey(), DialogResult.None);
            }

            if (result == DialogResult.None) {
                Setup();

                // Semi-modal mode shows the form without blocking input to other windows. It polls
                // every 100 ms, pumping messages with DoEvents, until the form is hidden or a
                // button sets DialogResult.
                if (_semiModal) {
                    // Setup sets CenterScreen only when there is no owner, so this centers the
                    // window on the primary screen's working area by hand.
                    if (StartPosition == FormStartPosition.CenterScreen) {
                        Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - Width)/2,
                                             (Screen.PrimaryScreen.WorkingArea.Height - Height)/2);
                    }

                    base.Show();
                    while (Visible && DialogResult == DialogResult.None) {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    result = DialogResult;

                    Hide();
                } else {
                    // Passing the owner lets CenterParent, set in Setup, center the box over it.
                    result = (_owner != null) ? ShowDialog(_owner) : ShowDialog();
                }

                // The check box state counts only after the user closes the dialog. Setting
                // Supressed on _supression lets ShowFullControl hand it back to the caller through
                // its ref parameter.
                if (chkDontShow.Checked) {
                    _supression |= SupressModes.Supressed;

                    // The answer is written even with OverrideSavedChoice set, so a forced showing
                    // replaces the stored value.
                    if ((_supression & SupressModes.RememberUserChoice) > 0) {
                        RegistryUtil.SetValue(c_strSupressionRegPath, GetSupressionKey(), result);
                    }
                }
            }

            return result;
        }

        #endregion

        #region Run-time setup

        /// <summary>
        /// Must run before the form is shown, and once per instance, because it adds the icon and
        /// details sizes into the running non-message totals.
        /// </summary>
        protected void Setup() {
            SuspendLayout();

            // The text may use whatever the maximum form size leaves after the chrome; the icon
            // and details branches below shrink it further.
            iMaxTextWidth = iMaxMessageBoxWidth - iNonMessageWidth;
            iMaxTextHeight = iMaxMessageBoxHeight - iNonMessageHeight;
            // A multiline TextBox breaks lines on Environment.NewLine, so bare line feeds are
            // converted.
            textboxMessage.Text = _message.Replace("\n", Environment.NewLine);
            // Clears any selection so the read-only message is not shown highlighted.
            textboxMessage.SelectionLength = 0;

            if (_caption != null)
                Text = _caption;

            // Standard buttons
            SetupButtons(_buttons, _defaultButton);

            // Setup icon mode
            int iIconWidth = (panelMessage.Left - panelIcon.Left);
            // At designer positions the icon column is 56 - 12 = 44 pixels. With an icon it is
            // added to the chrome; without one the message panel moves left and takes over those
            // 44 pixels.
            if (SetupIcon(_icon)) {
                iMaxTextWidth -= iIconWidth;
                iNonMessageWidth += iIconWidth;
            } else {
                bIconEnabled = false;

                panelMessage.Left = panelIcon.Left;
                panelMessage.Width += iIconWidth;
            }

            // Setup details
            int iDetailsHeight = (panelDetails.Bottom - panelMessage.Bottom);
            if ((Details != null) && (Details != string.Empty)) {
                textboxDetails.Text = Details;

                iMaxTextHeight -= iDetailsHeight;
                iNonMessageHeight += iDetailsHeight;
                // The pane starts expanded, so one toggle collapses it and takes 224 off the
                // chrome height.
                if (!ExpandDetails)
                    ToggleDetails();
            } else {
                bDetailsEnabled = false;

                panelDetails.Visible = false;
                panelMessage.Height += iDetailsHeight;
            }

            // Layout is held back while the panels are moved, then PerformLayout triggers OnLayout
            // and UpdateFormSize once with the final values.
            ResumeLayout(true);
            PerformLayout();

            // With IfNoOwner, only an ownerless box gets a taskbar button.
            if (TaskBarMode == TaskbarModes.Always)
                ShowInTaskbar = true;
            else if (TaskBarMode == TaskbarModes.IfNoOwner)
                ShowInTaskbar = (_owner == null);
            else
                ShowInTaskbar = false;

            if (_owner != null)
                StartPosition = FormStartPosition.CenterParent;
            else
                StartPosition = FormStartPosition.CenterScreen;

            // Setup supression
            chkDontShow.Checked = (_supression & SupressModes.DefaultSupressed) != 0;
            // The check box appears only if DefaultSupressed or DefaultNotSupressed is set; with
            // NoSupression it stays hidden.
            chkDontShow.Visible = (_supression & (SupressModes.DefaultSupressed | SupressModes.DefaultNotSupressed)) != 0;
        }

        /// <summary>
        /// Builds the registry value name from caption and message, so boxes with the same caption
        /// and message share one saved answer.
        /// </summary>
        private string GetSupressionKey() {
            string key = string.Format("{0} {1}", _caption, _message);
            char[] invalidChars = Path.GetInvalidPathChars();
            foreach (char ch in invalidChars) {
                // Each invalid path character is replaced by its character code; for example a
                // line feed in the message becomes "10".
                key = key.Replace(ch.ToString(), ((int)ch).ToString());
            }

            // Registry keys have a limit of 255 characters
            if (key.Length > 255) {
                // Keys longer than 255 characters are cut, so two messages that differ only after
                // that point share a saved answer.
                key = key.Substring(0, 255);
            }

            return key;
        }

        /// <summary>
        /// Used once by Setup to collapse the pane and again on each click of the details button.
        /// </summary>
        private void ToggleDetails() {
            bDetailsExpanded = !bDetailsExpanded;

            SetDetailsState(bDetailsExpanded);
        }

        /// <summary>
        /// The argument means the details are currently hidden, so the button offers to show them;
        /// otherwise it offers to hide them. Text comes from the localizer, with the English string
        /// as fallback.
        /// </summary>
        private void SetDetailsButtonText(bool show) {
            buttonDetails.Text = show ? loc.Get("buttonDetails.ShowDetails", "Show &Details") : loc.Get("buttonDetails.HideDetails", "Hide &Details");
        }

        /// <summary>
        /// Changing iNonMessageHeight by the expansion height, 224 at designer sizes, is what makes
        /// the next UpdateFormSize grow or shrink the form. The panel height alone would not.
        /// </summary>
        private void SetDetailsState(bool expanded) {
            if (expanded) {
                iNonMessageHeight += iDetailExpansionHeight;
                panelDetails.Height += iDetailExpansionHeight;
                textboxDetails.Visible = true;
            } else {
                iNonMessageHeight -= iDetailExpansionHeight;
                panelDetails.Height -= iDetailExpansionHeight;
                textboxDetails.Visible = false;
            }

            SetDetailsButtonText(!expanded);
        }

        #endregion

        #region Layout and drawing

        /// <summary>
        /// Fits the form to the message text. It measures the text within the text limits and adds
        /// one line for safety, then grows the size to fit the icon, the details pane and the
        /// button row. It places the details pane and buttons below, adds the chrome and sets the
        /// form size, keeping the width within MaxWidth.
        /// </summary>
        private void UpdateFormSize(Graphics graphics) {
            // Calculate/Set tag sizes

            // Message
            SizeF layoutSize = new SizeF(iMaxTextWidth, iMaxTextHeight);
            SizeF messageLayoutSize = graphics.MeasureString(textboxMessage.Text, textboxMessage.Font, layoutSize);
            Size messageSize = new Size((int)Math.Ceiling(messageLayoutSize.Width),
                                        (int)Math.Ceiling(messageLayoutSize.Height));
            messageSize.Height += textboxMessage.Font.Height; // Add an additional line's height so that the string won't be cut off vertically.

            // The panel gets the plain text size; the icon and details adjustments below only
            // widen or lengthen the space kept for it.
            panelMessage.Width = messageSize.Width;
            panelMessage.Height = messageSize.Height;

            // Readjust if there's an icon
            if (bIconEnabled && messageSize.Height < panelIcon.Height)
                messageSize.Height = panelIcon.Height;

            // Readjust if there's more text in the details
            if (bDetailsEnabled && messageSize.Width < panelDetails.Width)
                messageSize.Width = panelDetails.Width;

            // Resize if there's not enough space for all of the buttons
            int iTotalButtonWidth = (iNumButtons * button1.Width) + ((iNumButtons - 1) * iButtonHorzSpacing);
            if (messageSize.Width < iTotalButtonWidth)
                messageSize.Width = iTotalButtonWidth;

            // Reposition tags
            if (bDetailsEnabled) {
                // The details pane is placed below the adjusted message height, and the buttons
                // below the pane's Bottom, which already includes any collapse.
                panelDetails.Top = panelMessage.Top + messageSize.Height + iSpaceBelowMessage;

                panelButtons.Top = panelDetails.Bottom + iSpaceBelowDetails;
            } else {
                panelButtons.Top = panelMessage.Top + messageSize.Height + iSpaceBelowMessage;
            }

            // Calculate total form width and height
            int iMessageBoxWidth = messageSize.Width + iNonMessageWidth;
            int iMessageBoxHeight = messageSize.Height + iNonMessageHeight;

            // Make sure title text can fit with the close button
            Size titleSize = graphics.MeasureString(Text, Font).ToSize();
            // Adds 4 pixels on each side plus 24 for the close box when the control box is shown:
            // 32 pixels, or 8 without it.
            int iButtonsWidth = 4 + (ControlBox ? 24 : 0) + 4;
            int iTitleWidth = titleSize.Width + iButtonsWidth;
            if (iMessageBoxWidth < iTitleWidth)
                iMessageBoxWidth = iTitleWidth;

            // Cap size at max size
            if (iMessageBoxWidth > iMaxMessageBoxWidth)
                iMessageBoxWidth = iMaxMessageBoxWidth;

            // Change form size
            Width = iMessageBoxWidth;
            Height = iMessageBoxHeight;

            // Center the buttons
            button1.Left = (panelButtons.Width - iTotalButtonWidth) / 2;
            if (iNumButtons == 2)
                button2.Left = button1.Right + iButtonHorzSpacing;
            if (iNumButtons == 3)
                button3.Left = button2.Right + iButtonHorzSpacing;
        }

        #region Setup

        /// <summary>
        /// Assigns each visible button its DialogResult and sets iNumButtons. iDefButtonNum is not
        /// the default button: it picks which button the Escape key and the close box activate, and
        /// it stays -1 for AbortRetryIgnore and YesNo.
        /// </summary>
        protected void SetupButtons(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton) {
            iNumButtons = 0;
            int iDefButtonNum = -1;

            switch (buttons) {
                case MessageBoxButtons.AbortRetryIgnore:
                    button1.DialogResult = DialogResult.Abort;
                    button2.DialogResult = DialogResult.Retry;
                    button3.DialogResult = DialogResult.Ignore;
                    iNumButtons = 3;
                    break;
                case MessageBoxButtons.OK:
                // Any button set not listed here is treated as OK.
                default:
                    button1.DialogResult = DialogResult.OK;
                    button2.Visible = false;
                    button3.Visible = false;
                    iNumButtons = 1;
                    iDefButtonNum = 0;
                    break;
                case MessageBoxButtons.OKCancel:
                    button1.DialogResult = DialogResult.OK;
                    button2.DialogResult = DialogResult.Cancel;
                    button3.Visible = false;
                    iNumButtons = 2;
                    iDefButtonNum = 1;
                    break;
                case MessageBoxButtons.RetryCancel:
                    button1.DialogResult = DialogResult.Retry;
                    button2.DialogResult = DialogResult.Cancel;
                    button3.Visible = false;
                    iNumButtons = 2;
                    iDefButtonNum = 1;
                    break;
                case MessageBoxButtons.YesNo:
                    button1.DialogResult = DialogResult.Yes;
                    button2.DialogResult = DialogResult.No;
                    button3.Visible = false;
                    iNumButtons = 2;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    button1.DialogResult = DialogResult.Yes;
                    button2.DialogResult = DialogResult.No;
                    button3.DialogResult = DialogResult.Cancel;
                    iNumButtons = 3;
                    iDefButtonNum = 2;
                    break;
            }

            // Button captions are looked up by DialogResult. For example button2 in OKCancel reads
            // key "button.Cancel" with fallback "&Cancel". A hidden button keeps DialogResult None
            // and looks up "button.None".
            LocalizeButton(button1);
            LocalizeButton(button2);
            LocalizeButton(button3);

            chkDontShow.Text = loc.Get("DontShowAgain", chkDontShow.Text);
            // Sets the starting details button text to match the state Setup will put the pane in.
            SetDetailsButtonText(!ExpandDetails);

            // Caller-supplied captions replace the localized ones; null or empty keeps the
            // localized text.
            if (_button1Text != null && _button1Text != string.Empty) {
                button1.Text = _button1Text;
            }
            if (_button2Text != null && _button2Text != string.Empty) {
                button2.Text = _button2Text;
            }
            if (_button3Text != null && _button3Text != string.Empty) {
                button3.Text = _button3Text;
            }

            // With a cancel button the close box is shown and CancelButton is set. Without one,
            // the close box is removed so the dialog can only close through a button.
            if (iDefButtonNum >= 0) {
                ControlBox = true;

                if (iDefButtonNum == 0) {
                    CancelButton = button1;
                } else if (iDefButtonNum == 1) {
                    CancelButton = button2;
                } else {
                    CancelButton = button3;
                }
            } else {
                ControlBox = false;
                CancelButton = null;
            }

            // A requested default button the layout doesn't have falls back to button1; for
            // example Button3 with OKCancel gives button1.
            if (defaultButton == MessageBoxDefaultButton.Button3 && iNumButtons == 3) {
                AcceptButton = button3;
                button3.Focus();
            } else if (defaultButton == MessageBoxDefaultButton.Button2 && iNumButtons >= 2) {
                AcceptButton = button2;
                button2.Focus();
            } else {
                AcceptButton = button1;
                button1.Focus();
            }
        }

        private static void LocalizeButton(Button button) {
            button.Text = loc.Get("button." + button.DialogResult, "&" + button.DialogResult);
        }

        /// <summary>
        /// Returns true when the icon enum maps to a system icon, and plays the matching beep only
        /// in that case. MessageBoxIcon.Information, Error/Stop and Warning have the same values as
        /// Asterisk, Hand and Exclamation, so they are covered too. None or any other value gives
        /// no icon and no sound.
        /// </summary>
        protected bool SetupIcon(MessageBoxIcon icon) {
            iconReal = null;
            Sound.BeepType eBeepSound = Sound.BeepType.Simple;

            if (icon == MessageBoxIcon.Asterisk) {
                iconReal = SystemIcons.Asterisk;
                eBeepSound = Sound.BeepType.Asterisk;
            } else if (icon == MessageBoxIcon.Hand) {
                // Hand shows the error icon but uses the exclamation beep.
                iconReal = SystemIcons.Error;
                eBeepSound = Sound.BeepType.Exclamation;
            } else if (icon == MessageBoxIcon.Exclamation) {
                iconReal = SystemIcons.Exclamation;
                eBeepSound = Sound.BeepType.Exclamation;
            } else if (icon == MessageBoxIcon.Question) {
                iconReal = SystemIcons.Question;
                eBeepSound = Sound.BeepType.Question;
            }

            if ((iconReal != null) && (Sound.BeepType.Simple != eBeepSound))
                Sound.MessageBeep(eBeepSound);

            return (iconReal != null);
        }

        #endregion

        /// <summary>
        /// panelIcon is not visible, so the icon is drawn straight onto the form over the panel's
        /// bounds.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            if (iconReal != null)
                e.Graphics.DrawIcon(iconReal, new Rectangle(panelIcon.Location, panelIcon.Size));
        }

        /// <summary>
        /// Each layout re-measures text with a Graphics made from the form's own handle, which also
        /// creates the handle if needed.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent) {
            if (bSafeToLayout) {
                using (Graphics graphics = Graphics.FromHwnd(Handle)) {
                    UpdateFormSize(graphics);
                }
                base.OnLayout(levent);
            } else {
                base.OnLayout(levent);
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private Panel panelButtons;
        private Panel panelIcon;
        private Panel panelMessage;
        private Button buttonDetails;
        private Panel panelDetails;
        private Button button1;
        private Button button2;
        private Button button3;
        private TextBox textboxDetails;
        private CheckBox chkDontShow;
        private TextBox textboxMessage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageBoxPlus));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.chkDontShow = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panelIcon = new System.Windows.Forms.Panel();
            this.panelMessage = new System.Windows.Forms.Panel();
            this.textboxMessage = new System.Windows.Forms.TextBox();
            this.panelDetails = new System.Windows.Forms.Panel();
            this.textboxDetails = new System.Windows.Forms.TextBox();
            this.buttonDetails = new System.Windows.Forms.Button();
            this.panelButtons.SuspendLayout();
            this.panelMessage.SuspendLayout();
            this.panelDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Anchor = ((AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.panelButtons.Controls.Add(this.chkDontShow);
            this.panelButtons.Controls.Add(this.button3);
            this.panelButtons.Controls.Add(this.button2);
            this.panelButtons.Controls.Add(this.button1);
            this.panelButtons.Location = new System.Drawing.Point(12, 377);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(370, 51);
            this.panelButtons.TabIndex = 3;
            this.panelButtons.Click += new System.EventHandler(this.panelButtons_Click);
            // 
            // chkDontShow
            // 
            this.chkDontShow.Anchor = ((AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDontShow.Location = new System.Drawing.Point(0, 0);
            this.chkDontShow.Name = "chkDontShow";
            this.chkDontShow.Size = new System.Drawing.Size(370, 20);
            this.chkDontShow.TabIndex = 3;
            this.chkDontShow.Text = "Do not &show me this message again";
            this.chkDontShow.Visible = false;
            // 
            // button3
            // 
            this.button3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button3.Location = new System.Drawing.Point(227, 20);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(72, 23);
            this.button3.TabIndex = 2;
            this.button3.Text = "button3";
            // 
            // button2
            // 
            this.button2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button2.Location = new System.Drawing.Point(149, 20);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "button2";
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button1.Location = new System.Drawing.Point(71, 20);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            // 
            // panelIcon
            // 
            this.panelIcon.Location = new System.Drawing.Point(12, 12);
            this.panelIcon.Name = "panelIcon";
            this.panelIcon.Size = new System.Drawing.Size(32, 32);
            this.panelIcon.TabIndex = 0;
            this.panelIcon.Visible = false;
            this.panelIcon.Click += new System.EventHandler(this.panelIcon_Click);
            // 
            // panelMessage
            // 
            this.panelMessage.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMessage.BackColor = System.Drawing.SystemColors.Control;
            this.panelMessage.Controls.Add(this.textboxMessage);
            this.panelMessage.Location = new System.Drawing.Point(56, 12);
            this.panelMessage.Name = "panelMessage";
            this.panelMessage.Size = new System.Drawing.Size(326, 104);
            this.panelMessage.TabIndex = 1;
            // 
            // textboxMessage
            // 
            this.textboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textboxMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textboxMessage.Location = new System.Drawing.Point(0, 0);
            this.textboxMessage.Multiline = true;
            this.textboxMessage.Name = "textboxMessage";
            this.textboxMessage.ReadOnly = true;
            this.textboxMessage.Size = new System.Drawing.Size(326, 104);
            this.textboxMessage.TabIndex = 0;
            this.textboxMessage.TabStop = false;
            this.textboxMessage.Text = resources.GetString("textboxMessage.Text");
            // 
            // panelDetails
            // 
            this.panelDetails.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDetails.Controls.Add(this.textboxDetails);
            this.panelDetails.Controls.Add(this.buttonDetails);
            this.panelDetails.Location = new System.Drawing.Point(12, 124);
            this.panelDetails.Name = "panelDetails";
            this.panelDetails.Size = new System.Drawing.Size(370, 247);
            this.panelDetails.TabIndex = 2;
            // 
            // textboxDetails
            // 
            this.textboxDetails.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textboxDetails.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textboxDetails.Location = new System.Drawing.Point(0, 28);
            this.textboxDetails.Multiline = true;
            this.textboxDetails.Name = "textboxDetails";
            this.textboxDetails.ReadOnly = true;
            this.textboxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxDetails.Size = new System.Drawing.Size(366, 219);
            this.textboxDetails.TabIndex = 1;
            this.textboxDetails.Text = resources.GetString("textboxDetails.Text");
            this.textboxDetails.WordWrap = false;
            // 
            // buttonDetails
            // 
            this.buttonDetails.Location = new System.Drawing.Point(0, 0);
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Size = new System.Drawing.Size(108, 23);
            this.buttonDetails.TabIndex = 0;
            this.buttonDetails.Text = "Hide &Details";
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            // 
            // MessageBoxPlus
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(396, 432);
            this.Controls.Add(this.panelDetails);
            this.Controls.Add(this.panelMessage);
            this.Controls.Add(this.panelIcon);
            this.Controls.Add(this.panelButtons);
            this.HelpButton = false;
            this.Name = "MessageBoxPlus";
            this.Click += new System.EventHandler(this.MessageBoxPlus_Click);
            this.panelButtons.ResumeLayout(false);
            this.panelMessage.ResumeLayout(false);
            this.panelMessage.PerformLayout();
            this.panelDetails.ResumeLayout(false);
            this.panelDetails.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #region Static members

        /// <summary>
        /// The cast picks the owner overload; a bare null would also fit the Show(string, string)
        /// overload.
        /// </summary>
        public static DialogResult Show(string text) {
            return Show((IWin32Window)null, text);
        }

        public static DialogResult Show(string text, string caption) {
            return Show(null, text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) {
            return Show(null, text, caption, buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
            return Show(null, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
            return Show(null, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, ref SupressModes supression) {
            return Show(null, text, caption, buttons, icon, defaultButton, ref supression);
        }

        /// <summary>
        /// The overloads chain with defaults: an empty caption, OK buttons, no icon, Button1 as
        /// default, NoSupression, and not semi-modal.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text) {
            return Show(owner, text, "");
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption) {
            return ShowDetails(owner, text, null, false, caption);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) {
            return ShowDetails(owner, text, null, false, caption, buttons);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
            return ShowDetails(owner, text, null, false, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
            return ShowDetails(owner, text, null, false, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, ref SupressModes supression) {
            return ShowDetails(owner, text, null, false, caption, buttons, icon, defaultButton, ref supression);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails) {
            return ShowDetails(null, text, details, expandDetails);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails, string caption) {
            return ShowDetails(null, text, details, expandDetails, caption);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons) {
            return ShowDetails(null, text, details, expandDetails, caption, buttons);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
            return ShowDetails(null, text, details, expandDetails, caption, buttons, icon);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
            return ShowDetails(null, text, details, expandDetails, caption, buttons, icon, defaultButton);
        }

        public static DialogResult ShowDetails(string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, ref SupressModes supression) {
            return ShowDetails(null, text, details, expandDetails, caption, buttons, icon, defaultButton, ref supression);
        }

        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails) {
            return ShowDetails(owner, text, details, expandDetails, "");
        }

        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails, string caption) {
            return ShowDetails(owner, text, details, expandDetails, caption, MessageBoxButtons.OK);
        }

        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons) {
            return ShowDetails(owner, text, details, expandDetails, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
            return ShowDetails(owner, text, details, expandDetails, caption, buttons, icon,
                               MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// A local suppression value is used here, so any Supressed flag set by the dialog is
        /// dropped.
        /// </summary>
        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
            SupressModes supression = SupressModes.NoSupression;

            return ShowDetails(owner, text, details, expandDetails, caption, buttons, icon, defaultButton, ref supression);
        }

        public static DialogResult ShowDetails(IWin32Window owner, string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, ref SupressModes supression) {
            return ShowFullControl(owner, text, details, expandDetails, caption, buttons, icon, defaultButton, ref supression, false);
        }

        /// <summary>
        /// Builds a box from the arguments, shows it, and copies the final suppression flags back
        /// through the ref parameter before the form is disposed.
        /// </summary>
        public static DialogResult ShowFullControl(IWin32Window owner, string text, string details, bool expandDetails, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, ref SupressModes supression, bool semiModal) {
            DialogResult dr;
            using (MessageBoxPlus mb = new MessageBoxPlus()) {
                mb.WindowOwner = owner;
                mb.Message = text;
                mb.Caption = caption;
                mb.Buttons = buttons;
                mb.Icon = icon;
                mb.DefaultButton = defaultButton;
                mb.Details = details;
                mb.ExpandDetails = expandDetails;
                mb.Suppression = supression;
                mb.SemiModal = semiModal;

                dr = mb.Show();

                supression = mb.Suppression;
            }

            return dr;
        }

        #endregion
        #region Event handlers

        /// <summary>
        /// Clicks on the form, icon area or button area clear the message selection so the text
        /// doesn't stay highlighted.
        /// </summary>
        private void MessageBoxPlus_Click(object sender, EventArgs e) {
            textboxMessage.SelectionLength = 0;
        }

        /// <summary>
        /// Flips the pane with layout suspended, then PerformLayout runs OnLayout so UpdateFormSize
        /// resizes the form with the new chrome height.
        /// </summary>
        private void buttonDetails_Click(object sender, EventArgs e) {
            SuspendLayout();
            ToggleDetails();
            ResumeLayout();
            PerformLayout();
        }

        private void panelIcon_Click(object sender, EventArgs e) {
            textboxMessage.SelectionLength = 0;
        }

        private void panelButtons_Click(object sender, EventArgs e) {
            textboxMessage.SelectionLength = 0;
        }

        #endregion
    }
}
