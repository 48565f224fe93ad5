/*
 * Shows notification popups in a frame, each driven by a pluggable method object that is polled on
 * Windows Forms timers and returns the next Status. Start supplies a control and a method from
 * ToastSettings when none were set. It registers the toast in a static Collection shared by all
 * toasts, then either queues it behind the others or calls Launch. Launch spaces starts at least
 * MinTimeBetweenStarts apart through a shared, mutex-guarded start time, and arms the pending
 * timer; that timer's tick runs DoState, which hands updates over to the main timer. Reaching Done
 * or Aborted closes the frame, drops the toast from the collection and runs a step for the next
 * queued toast.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Toast
{
	#region Collection
	
	/// <summary>
	/// ArrayList of toasts whose typed indexer returns null for any element that is not a Toast,
	/// because of the as cast.
	/// </summary>
	public class Collection : ArrayList
	{
		#region Constructors/Destructors

		public Collection()
			: base()
		{
		}

		public Collection(ICollection coll)
			: base(coll)
		{
		}

		#endregion

		#region Indexers (Properties)

		public new Toast this[int iIndex]
		{
			get { return base[iIndex] as Toast; }
		}

		#endregion
	}

	#endregion

	#region Toast

	public class Toast
	{
		#region Protected Members

		/// <summary>
		/// Every started toast that has not yet reached Done or Aborted, in start order; DoState
		/// looks at the head to wake the next queued toast.
		/// </summary>
		private		static	Collection	m_collection = new Collection();

		/// <summary>
		/// Start time booked by the most recent Launch; it can lie in the future, because Launch
		/// books the delayed start rather than the current time.
		/// </summary>
		private		static	System.DateTime	m_dtTimeOfLastToastStart = System.DateTime.MinValue;
		/// <summary>
		/// Guards the read-then-update of the shared start time in Launch.
		/// </summary>
		protected	static	Mutex			ms_mtxStartTime = new Mutex();

		private		Control				m_control;
		private		ToastFrame			m_frame;
		private		string				m_strMessage;
		private		Image				m_image;

		private		Status				m_status;

		private		ToastSettings		m_settings = new ToastSettings();
		private		Methods.Base		m_method;
		
		private		object				m_oTag;

		/// <summary>
		/// Updated by SetState on every real status change; the Waiting timeout in DoState is
		/// measured from it.
		/// </summary>
		private		System.DateTime		m_dtTimeOfLastStateChange = System.DateTime.Now;

		/// <summary>
		/// Main update timer, ticking every Settings.TimerResolution ms once the toast has moved
		/// past Pending.
		/// </summary>
		protected	System.Windows.Forms.Timer	m_timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Fires after the delay computed by Launch; DoState stops it on its first run, so it acts
		/// once per launch.
		/// </summary>
		protected	System.Windows.Forms.Timer	m_timerPending = new System.Windows.Forms.Timer();

		/// <summary>
		/// Set when the close button is used while leaving, so hovering over the frame no longer
		/// pulls the toast back to Entering.
		/// </summary>
		private		bool		m_bUserDismissed;

		#endregion

		#region Constructors/Destructors

		public Toast()
			: base()
		{
		}

		public Toast(ToastSettings settings)
			: base()
		{
			m_settings = settings;
		}

		#endregion

		#region Events

		public event NavigateEventHandler	OnNavigate;
	
		#endregion

		#region Control Specific Properties

		#region Settings

		public ToastSettings Settings
		{
			get { return m_settings; }
		}

		#endregion

		#region Control

		public Control Control
		{
			get{ return m_control; }
			// Tells the frame to drop the old control before the new one is stored and added.
			set 
			{
				OnRemoveControl();
				m_control = value;
				OnAddControl();
			}
		}

		#endregion

		#region IControl

		internal Controls.IControl IControl
		{
			get 
			{ return Control as Controls.IControl; }
		}

		#endregion

		#endregion

		#region Form Specific Properties

		#region ToastFrame

		public ToastFrame Frame
		{
			// Built on first use, so reading any frame-backed property such as Parent or Caption
			// creates the frame.
			get 
			{ 
				if(m_frame == null)
					m_frame = new ToastFrame(this);

				return m_frame; 
			}
		}

		#endregion

		#region Parent

		public Control Parent
		{
			get 
			{ return Frame.Parent; }
			set 
			{ Frame.Parent = value; }
		}

		#endregion

		#region Caption

		public string Caption
		{
			get 
			{ return Frame.Caption; }
			set
			{ Frame.Caption = value; }
		}

		#endregion

		#region FrameImage

		public Image FrameImage
		{
			get 
			{ return Frame.TitleImage; }
			set
			{ Frame.TitleImage = value; }
		}

		#endregion

		#region Message

		public string Message
		{
			get 
			{ return m_strMessage;}
			set
			{ m_strMessage = value; }
		}

		#endregion

		#region Image

		public Image Image
		{
			get 
			{ return m_image;}
			set
			{ m_image = value; }
		}

		#endregion

		#endregion

		#region Status Specific Properties

		#region Status

		public Status Status
		{
			get { return m_status; }
		}

		#endregion

		#region ToastMethod

		public Methods.Base Method
		{
			get 
			{ return m_method; } 
			// Only a toast still in Initial may take a new method; any other status throws.
			set
			{
				if(Status == Status.Initial)
					m_method = value; 
				else
					throw new System.InvalidOperationException(string.Format("A new method cannot be set while already in state {0}", Status));
			}
		}

		#endregion

		#region DestinationLocation

		/// <summary>
		/// Bottom-right corner of the working area, less the frame size: a 1920x1040 working area
		/// at the origin with a 300x100 frame gives (1620, 940).
		/// </summary>
		public Point DestinationLocation
		{
			get 
			 {
				Screen scr = Screen;
				return new Point(scr.WorkingArea.Right-Frame.Size.Width, scr.WorkingArea.Bottom-Frame.Size.Height);
			 }
		}

		#endregion

		#region Screen

		public Screen Screen
		{
			// Uses the screen holding the parent control, or the primary screen when there is no
			// parent.
			get	
			{
				if(Parent != null)
					return Screen.FromControl(Parent);
				else
					return Screen.PrimaryScreen;
			}
		}

		#endregion

		#region TimerUpdateInterval

		internal int TimerUpdateInterval
		{
			get
			{ return m_timer.Interval; }
			set
			{ m_timer.Interval = value; }
		}

		#endregion

		#region Collection

		internal static Collection Collection
		{
			get { return m_collection; }
		}

		#endregion

		#region TimeOfLastToastStart

		internal static System.DateTime TimeOfLastToastStart
		{
			get
			{ return m_dtTimeOfLastToastStart; }
			set
			{ m_dtTimeOfLastToastStart = value; }
		}

		#endregion

		#region TimeSinceLastToastStart

		internal static System.TimeSpan TimeSinceLastToastStart
		{
			get
			{ return System.DateTime.Now.Subtract(m_dtTimeOfLastToastStart); }
		}

		#endregion

		#region TimeOfLastStateChange

		public System.DateTime TimeOfLastStateChange
		{
			get
			{ return m_dtTimeOfLastStateChange; }
		}

		#endregion

		#region TimeSinceLastStateChange

		public System.TimeSpan TimeSinceLastStateChange
		{
			get
			{ return System.DateTime.Now.Subtract(m_dtTimeOfLastStateChange); }
		}

		#endregion

		#endregion

		#region Misc Properties

		#region Tag

		public object Tag
		{
			get 
			{ return m_oTag; } 
			set 
			{ m_oTag = value; }
		}

		#endregion

		#endregion

		#region Notifications

		#region OnRemoveControl

		void OnRemoveControl()
		{
			Frame.OnRemoveControl(Control);
		}

		#endregion

		#region OnAddControl

		void OnAddControl()
		{
			Frame.OnAddControl(Control);
		}

		#endregion

		#endregion

		#region Implementation

		#region DoState

		/// <summary>
		/// Runs one state step: asks the method for the next status, records it, then acts on the
		/// resulting status.
		/// </summary>
		void DoState()
		{
			// A pending toast got here from the pending timer, which must not fire again.
			if(Status == Status.Pending)
				m_timerPending.Stop();

			Status statusNew = Method.Update(this);

			SetState(statusNew);

			switch(Status)
			{
				// Still queued after the update, as when the toast ahead of it has just finished,
				// so it is launched now.
				case Status.Queued:
					Launch();
					break;

				// The start delay has passed: the toast moves to Starting and ticks come from the
				// main timer from here on.
				case Status.Pending:
					SetState(Status.Starting);
					m_timer.Start();
					break;

				case Status.Waiting:
					// Forces leaving once the toast has stayed in Waiting for WaitTimeOut, three
					// days by default.
					if(TimeSinceLastStateChange >= Settings.WaitTimeOut)
						SetState(Status.Leaving);
					break;

				case Status.Leaving:
					// The pointer is turned into a 1x1 rectangle in frame client coordinates; if
					// it lies over the frame and the user did not close it, the toast goes back to
					// Entering.
					if(!m_bUserDismissed && Frame.ClientRectangle.IntersectsWith(new System.Drawing.Rectangle(Frame.PointToClient(System.Windows.Forms.Control.MousePosition), new System.Drawing.Size(1,1))))
						SetState(Status.Entering);
					break;
							 
				case Status.Done:
				case Status.Aborted:	
					// Stops both timers, closes the frame and removes the toast, then runs a step
					// for the new head if it is queued, so serialized toasts follow one another.
					m_timerPending.Stop();
					m_timer.Stop();
					Frame.Close();
					OnRemoveControl();
					Collection.Remove(this);
					if(Collection.Count > 0 && Collection[0].Status == Status.Queued)
						Collection[0].DoState();
					break;
			}
		}

		#endregion

		#region SetState

		/// <summary>
		/// Repeated statuses are ignored, so the change time and sound only update on a real
		/// transition; a Sounds entry that is not a string plays nothing because the as cast yields
		/// null.
		/// </summary>
		void SetState(Status status)
		{
			if(status != m_status)
			{
				m_dtTimeOfLastStateChange = System.DateTime.Now;

				if(Settings.Sounds.ContainsKey(status))
					PlaySound(Settings.Sounds[status] as string);

				m_status = status;
			}
		}

		#endregion

		#region PlaySound

		/// <summary>
		/// Plays the file asynchronously so the UI thread is not held up; a null name plays
		/// nothing.
		/// </summary>
		void PlaySound(string strFileName)
		{
			if(strFileName != null)
				Sound.PlaySound(
					strFileName, 
					Sound.SoundFlags.Async 
					| Sound.SoundFlags.Filename);
		}

		#endregion

		#region FireOnNavigate

		void FireOnNavigate()
		{
			if(OnNavigate != null)
				OnNavigate(this);
		}

		#endregion

		#region Launch

		/// <summary>
		/// Example: with MinTimeBetweenStarts of 2 s and the last booked start 0.5 s ago, the
		/// interval is 1500 ms; a second Launch right after sees the booked start 1.5 s ahead and
		/// waits 3500 ms.
		/// </summary>
		private void Launch()
		{
			SetState(Status.Pending);
			
			ms_mtxStartTime.WaitOne();
			int iInterval = 0;
			try
			{
				// Math.Min caps very long delays at int.MaxValue before the cast.
				iInterval = (int)Math.Min(int.MaxValue, (Settings.MinTimeBetweenStarts - TimeSinceLastToastStart).TotalMilliseconds);
				// An overdue start gives zero or a negative delay; it is raised to 1 ms, the
				// smallest interval a Windows Forms timer accepts.
				if(iInterval < 1)
					iInterval = 1;

				// Books this start at its future time so the next Launch measures its gap from
				// here.
				TimeOfLastToastStart = System.DateTime.Now.AddMilliseconds(iInterval);
			}
			finally
			{ ms_mtxStartTime.ReleaseMutex(); }

			m_timerPending.Interval = iInterval;	
			m_timerPending.Start();
		}

		#endregion

		#region Event Handling

		#region Update_Tick

		void Update_Tick(Object sender, EventArgs e)
		{ 
			DoState(); 
		}

		#endregion

		#region ToastFrame_Closing

		void ToastFrame_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Cancels only closes by the user before the toast is done or aborted, so the frame
			// stays while the toast leaves by its method; other closes proceed.
			e.Cancel |= e.CloseReason == CloseReason.UserClosing && Status != Status.Done && Status != Status.Aborted;
			// Any close attempt asks a showing toast to leave; a toast now leaving also plays the
			// close sound and ignores hover from then on.
			End();
			if(Status == Status.Leaving)
			{
				PlaySound(Settings.CloseButtonSound);
				m_bUserDismissed = true;
			}
		}

		#endregion

		#region Control_OnNavigate

		private void Control_OnNavigate(object sender, System.EventArgs e)
		{
			FireOnNavigate();
		}

		#endregion

		#endregion

		#endregion

		#region Public Interface

		#region Start

		/// <summary>
		/// A toast already in the collection is running, so a second call does nothing.
		/// </summary>
		public void Start()
		{
			if(Collection.Contains(this))
				return;

			// The control is created from Settings.ControlType only when none was set; Message,
			// Image and navigation reach it only if it implements IControl.
			if(m_control == null)
				Control = (Control)System.Activator.CreateInstance(Settings.ControlType);

			if(IControl != null)
			{
				if(m_strMessage != null)
					IControl.Message = m_strMessage;
				if(m_image != null)
					IControl.Image = m_image;

				IControl.OnNavigate = new EventHandler(Control_OnNavigate);
			}

			// The method is created from Settings.MethodType only when none was set, while the
			// status still allows the Method setter.
			if(m_method == null)
				Method = (Methods.Base)System.Activator.CreateInstance(Settings.MethodType);

			Frame.ControlBox = Settings.CloseButton;
			Frame.TopMost = Settings.TopMost;

			// Added before the queue check, so a count above one means another toast is still
			// active.
			Collection.Add(this);
			Frame.FormClosing += new FormClosingEventHandler(ToastFrame_Closing);

			m_timer.Interval = Settings.TimerResolution;
			m_timer.Tick += new EventHandler(Update_Tick);
			m_timerPending.Tick += new EventHandler(Update_Tick);
			if(Settings.SerializeStarts && Collection.Count>1)
				SetState(Status.Queued);
			else
				Launch();
		}

		#endregion

		#region End

		/// <summary>
		/// Only a showing toast (Entering, Waiting or Pinned) starts leaving; any other status is
		/// left as it is.
		/// </summary>
		public void End()
		{
			if(Status == Status.Entering || Status == Status.Waiting || Status == Status.Pinned)
				SetState(Status.Leaving);
		}

		#endregion

		#region Abort

		/// <summary>
		/// Marks the toast aborted and runs a step at once so the Done/Aborted cleanup in DoState
		/// can run; toasts never started or already ended are skipped.
		/// </summary>
		public void Abort()
		{
			if(Status != Status.Initial && Status != Status.Done && Status != Status.Aborted)
			{
				SetState(Status.Aborted);
				DoState();
			}
		}

		#endregion

		#region Pin

		/// <summary>
		/// Pinning holds a visible toast, including one already leaving.
		/// </summary>
		public void Pin()
		{ 
			if(Status == Status.Entering || Status == Status.Waiting || Status == Status.Leaving)
				SetState(Status.Pinned);
		}

		#endregion

		#region Unpin

		/// <summary>
		/// An unpinned toast resumes as Entering.
		/// </summary>
		public void Unpin()
		{
			if(Status == Status.Pinned)
				SetState(Status.Entering);
		}
		
		#endregion

		#region AbortAll

		/// <summary>
		/// Works on a copy because each Abort removes its toast from the shared collection, which
		/// would break enumerating the original.
		/// </summary>
		public static void AbortAll()
		{
			Collection coll = new Collection(Collection);
			foreach(Toast toast in coll)
				toast.Abort();
		}

		#endregion

		#endregion
	}

	#endregion
}
