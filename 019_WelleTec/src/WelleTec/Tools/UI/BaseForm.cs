/*
 * Gives forms a common base that turns Windows device-change messages into MediaArrived and
 * MediaRemoved events, localizes the form on load and supplies context help. WndProc passes each
 * WM_DEVICECHANGE message to HandleDeviceChange, which raises one event per drive letter in the
 * message's unit mask. Help text is read first from the form's ToolTip and then from IHelpProvider
 * controls nested under the control. OnHelpRequested finds the deepest named control under the
 * mouse and shows its text in a popup. Painting also drives a per-showing OnShown hook and an
 * optional one-time Activate.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using WelleTec.Tools.TypeEditors;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI
{
	public class BaseForm : Form, IHelpProvider
	{
		#region Properties

		/// <summary>
		/// Backed by autoLocalize, which starts as true, so forms are localized in OnLoad unless a
		/// caller turns this off first.
		/// </summary>
		public bool AutoLocalize { get { return autoLocalize; } set { autoLocalize = value; } }
		/// <summary>
		/// Cleared whenever the form is hidden, so OnShown runs again on the first paint after each
		/// reshow.
		/// </summary>
		private bool paintedSinceUnvisible;
		private bool activateWhenFirstShown;
		/// <summary>
		/// Never reset, so ActivateWhenFirstShown takes effect on the first paint in the form's
		/// lifetime only.
		/// </summary>
		private bool wasPreviouslyPainted;

		public bool ActivateWhenFirstShown
		{
			get { return activateWhenFirstShown; }
			set { activateWhenFirstShown = value; }
		}

		/// <summary>
		/// Created in InitializeComponent inside the components container. SetHelpText writes help
		/// text here, and GetHelpText reads it first.
		/// </summary>
		protected internal ToolTip tooltipForm;

		#endregion Properties

		#region Constructors

		public BaseForm()
		{
			InitializeComponent();
		}

		#endregion Constructors

        #region Methods
        private const int WM_DEVICECHANGE		= 0x219;

        private enum DeviceChangeEvent : int
	    {
		    DBT_DEVICEARRIVAL			= 0x8000,
		    DBT_DEVICEQUERYREMOVE		= 0x8001,
		    DBT_DEVICEQUERYREMOVEFAILED	= 0x8002,
		    DBT_DEVICEREMOVEPENDING		= 0x8003,
		    DBT_DEVICEREMOVECOMPLETE	= 0x8004,
		    DBT_DEVICETYPESPECIFIC		= 0x8005,
		    DBT_CUSTOMEVENT				= 0x8006,
	    }

        private enum DeviceChangeType : uint
	    {
		    DBT_DEVTYP_OEM				= 0x00000000,
		    DBT_DEVTYP_DEVNODE			= 0x00000001,
		    DBT_DEVTYP_VOLUME			= 0x00000002,
		    DBT_DEVTYP_PORT				= 0x00000003,
		    DBT_DEVTYP_NET				= 0x00000004,
		    DBT_DEVTYP_DEVICEINTERFACE	= 0x00000005,
		    DBT_DEVTYP_HANDLE			= 0x00000006,
	    }

        [Flags()]
        private enum DeviceChangeVolumeFlags : ushort
	    {
		    DBTF_MEDIA					= 0x0001,
		    DBTF_NET					= 0x0002,
	    }

        [StructLayout(LayoutKind.Sequential)]
	    private struct DEV_BROADCAST_HDR
	    {
		    public uint dbch_Size;
		    public DeviceChangeType dbch_DeviceType;
		    public uint dbch_Reserved;
	    }

        [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Unicode)]
	    private struct DEV_BROADCAST_VOLUME
	    {
		    public uint dbcv_size;
		    public uint dbcv_devicetype;
		    public uint dbcv_reserved;
		    public uint dbcv_unitmask;
		    public DeviceChangeVolumeFlags dbcv_flags;
	    }

        private bool autoLocalize = true;

        [System.Diagnostics.DebuggerStepThrough()]

        protected override void WndProc(ref Message m)
        {
            // The base handles the message first; device-change parsing only adds events on top of
            // normal processing.
            base.WndProc(ref m);

            if (m.Msg == WM_DEVICECHANGE)
                HandleDeviceChange(m);
        }

        private void HandleDeviceChange(Message m)
	    {
		    IntPtr wParam = m.WParam;
		    Int32 wParamInt = wParam.ToInt32();
		    // Only arrival and remove-complete are acted on; query, pending and custom device
		    // events fall through with no effect.
		    Boolean arrival = wParamInt == (int) DeviceChangeEvent.DBT_DEVICEARRIVAL;
		    Boolean removal = wParamInt == (int) DeviceChangeEvent.DBT_DEVICEREMOVECOMPLETE;

		    if (arrival | removal)
		    {
			    // The header is read first because the layout behind LParam depends on
			    // dbch_DeviceType. The buffer is read as the larger volume struct only after the
			    // header reports a volume.
			    DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR) Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_HDR));
			    if (hdr.dbch_DeviceType == DeviceChangeType.DBT_DEVTYP_VOLUME)
			    {
				    DEV_BROADCAST_VOLUME vol = (DEV_BROADCAST_VOLUME) Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
				    // Volume changes that lack the media flag raise no events.
				    if ((vol.dbcv_flags & DeviceChangeVolumeFlags.DBTF_MEDIA) != 0)
				    {
					    uint mask = vol.dbcv_unitmask;

					    // Bit 0 of the unit mask is drive A, bit 1 is B, and so on. For example,
					    // mask 0x14 (binary 10100) raises one event for C and one for E.
					    for (int i = 0; i < 26; i++)
					    {
						    if ((mask & 0x0001) != 0)
						    {
							    char drive = (char) (i + 'A');
                                MediaChangeEventArgs eventArgs = new MediaChangeEventArgs(drive);
							    if (arrival)
								    OnMediaArrived(eventArgs);
							    else
								    OnMediaRemoved(eventArgs);
						    }
						    mask >>= 1;
					    }
				    }
			    }
		    }
	    }

        public event MediaChangeEventHandler MediaArrived = null;
        public event MediaChangeEventHandler MediaRemoved = null;

        protected virtual void OnMediaArrived(MediaChangeEventArgs e)
	    {
		    // The delegate is copied to a local so that a handler removed between the null check
		    // and the call cannot leave a null invocation.
		    MediaChangeEventHandler handler = MediaArrived;

		    if (handler != null)
			    handler(this, e);
	    }

	    protected virtual void OnMediaRemoved(MediaChangeEventArgs e)
	    {
		    MediaChangeEventHandler handler = MediaRemoved;

		    if (handler != null)
			    handler(this, e);
	    }

		protected override void Dispose( bool disposing )
		{
			// Disposing the container also disposes tooltipForm, which was created inside it.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Skipped in the designer, so localization and tooltip changes happen only at run
			// time.
			if (!DesignMode)
			{
				if (AutoLocalize)
					Localizer.Localize(this);

				// With the help button shown, hover tooltips are switched off. Their text is still
				// stored, so GetHelpText can return it for the help popup.
				if (HelpButton)
					tooltipForm.Active = false;
			}
		}

		/// <summary>
		/// Retrieves the help text from a Tooltips object associated with this form for the input control.
		/// </summary>
		/// <param name="control">Control to retrieve help text for.</param>
		/// <returns>Help text associated with the control.</returns>
		public virtual string GetHelpText(Control control)
		{
			string strHelpText = tooltipForm.GetToolTip(control);

			// A null or empty tooltip counts as no help and triggers a search through the
			// control's descendants.
			if (string.IsNullOrEmpty(strHelpText))
				strHelpText = FindHelpProvider(control);

			return strHelpText;
		}

		/// <summary> 
		/// Performs a deep search for an IHelpProvider, rather than just a tooltip, for the input control.
		/// </summary>
		/// <param name="control">Control to search for help text for.</param>
		/// <returns>Help text associated with the control.</returns>
		private string FindHelpProvider(Control control)
		{
			string strHelpText = null;
			// Each IHelpProvider child is asked for help on the control passed to this call. The
			// search recurses into a child only while no text has been found, and returns null
			// when nothing in the tree has help.
			foreach (Control subControl in control.Controls)
			{
				if (subControl is IHelpProvider)
					strHelpText = (subControl as IHelpProvider).GetHelpText(control);

				if (string.IsNullOrEmpty(strHelpText))
					strHelpText = FindHelpProvider(subControl);
			}
			return strHelpText;
		}

		/// <summary>
		/// Sets the help text to be associated with the input control.
		/// </summary>
		/// <param name="control">Control to set the help text for.</param>
		/// <param name="strHelpText">Help text to associate with the control.</param>
		public void SetHelpText(Control control, string strHelpText)
		{
			// Help text is stored as tooltip text, so it can be read back even while tooltips are
			// inactive.
			tooltipForm.SetToolTip(control, strHelpText);
		}
 
		#endregion Methods

		#region Designer Code

		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tooltipForm = new System.Windows.Forms.ToolTip(this.components);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "BaseForm";

		}
		#endregion Designer Code


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Calls the OnShown hook once per showing, with the arguments of the first paint after
			// the form became visible.
			if (!paintedSinceUnvisible)
			{
				paintedSinceUnvisible = true;
				OnShown(e);
			}
			if (! wasPreviouslyPainted)
			{
				wasPreviouslyPainted = true;
				// Activates the form only on its very first paint, and only if
				// ActivateWhenFirstShown was set before then.
				if (activateWhenFirstShown)
					Activate();
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Hiding the form re-arms OnShown for the next time it is painted.
			if (!Visible)
				paintedSinceUnvisible = false;
		}

		/// <summary>
		/// An overridable hook with an empty body, raised from OnPaint. It is an overload that
		/// takes PaintEventArgs, separate from Form.OnShown(EventArgs).
		/// </summary>
		protected virtual void OnShown(PaintEventArgs e)
		{}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// The search starts from the form's direct child under the mouse and then descends one
			// level per loop pass.
			Control childControl = GetChildAtPoint(PointToClient(hevent.MousePos));
			Control backupControl;
			while (childControl != null)
			{
				backupControl = null;
				// For a tab control the selected page becomes the current control, and the hit
				// test continues inside that page.
				if (childControl is TabControl)
				{
					childControl = (childControl as TabControl).SelectedTab;
					backupControl = childControl.GetChildAtPoint(childControl.PointToClient(hevent.MousePos));
				}
				else
					backupControl = childControl.GetChildAtPoint(childControl.PointToClient(hevent.MousePos));

				// The search descends only into a different child that has a non-empty Name, so
				// the result is the deepest named control under the mouse.
				if (backupControl != null && backupControl != childControl && backupControl.Name != null && backupControl.Name != string.Empty)
					childControl = backupControl;
				else
					break;
			}

			if (childControl != null)
			{
				string helpText = GetHelpText(childControl);
				// A null or empty result is replaced by a fixed message, so the popup always shows
				// some text.
				if (helpText == null || helpText == string.Empty)
					helpText = "There is no help for this item.";
				Help.ShowPopup(childControl, helpText, hevent.MousePos);
				// Marked handled only when a popup was shown; if no control is under the mouse,
				// the event is left unhandled.
				hevent.Handled = true;
			}

			base.OnHelpRequested(hevent);
		}
	}
}
