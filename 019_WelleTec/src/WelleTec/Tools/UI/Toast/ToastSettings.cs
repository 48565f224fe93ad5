/*
 * Holds the options a Toast reads: which control and method types to create, sound files per
 * state, timing and frame flags. The attributes on each property drive a property grid;
 * ExpandableObjectConverter lets the settings object unfold inside its owner's grid entry, and
 * DefaultValue marks which values count as unchanged. ControlType, MethodType, CloseButton,
 * TopMost, TimerResolution and SerializeStarts are read in Toast.Start, while WaitTimeOut,
 * MinTimeBetweenStarts, Sounds and CloseButtonSound are read later, as the toast runs or is
 * closed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace WelleTec.Tools.UI.Toast
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ToastSettings
	{
		#region Toast Control Settings

		#region ControlType

		/// <summary>
		/// Used by Toast.Start only when no control instance was set on the toast.
		/// </summary>
		Type		m_typeControl = typeof(Controls.Link);
		
		[Browsable(true), DefaultValue(typeof(Controls.Link)), TypeConverter(typeof(Controls.StandardValues))]
		[Category("Control")]
		[Description("The type of control to use when autocreating a toast control.  If a control instance is set explicitly through Toast.Control, this value will not be used.")]
		public Type ControlType
		{
			get { return m_typeControl; }
			set 
			{
				// IsSubclassOf excludes the type itself, so Control itself is rejected along with
				// unrelated types.
				if (value.IsSubclassOf(typeof(Control)))
					m_typeControl = value;
				else
					throw new ArgumentException(string.Format("{0} is not a subclass of type {1}", value, typeof(Control)), "ControlType");
			}
		}

		#endregion

		#endregion

		#region Toast Method Settings

		#region MethodType

		/// <summary>
		/// Used by Toast.Start only when no method was set on the toast.
		/// </summary>
		Type		m_typeMethod = typeof(WelleTec.Tools.UI.Toast.Methods.Toaster);
		
		[Browsable(true), DefaultValue(typeof(Methods.Toaster)), TypeConverter(typeof(Methods.StandardValues))]
		[Category("Method")]
		[Description("The type of the method used to manipulate the toast frame.")]
		public Type MethodType
		{
			get { return m_typeMethod; }
			set 
			{
				// Methods.Base itself is rejected, since only true subclasses pass IsSubclassOf.
				if (value.IsSubclassOf(typeof(Methods.Base)))
					m_typeMethod = value;
				else
					throw new ArgumentException(string.Format("{0} is not a subclass of type {1}", value, typeof(Methods.Base)), "MethodType");
			}
		}

		#endregion

		#endregion

		#region Toast Sounds

		#region Sounds

		/// <summary>
		/// Keyed by Status with file names as values; Toast.SetState plays the entry for each
		/// status it enters.
		/// </summary>
		SortedList	m_lsSounds = new SortedList();

		[Browsable(true)]
		[Category("Sound")]
		[Description("Collection of sound filenames to be played when a state is entered.  Keyed by Status.")]
		public SortedList Sounds
		{
			get	{ return m_lsSounds; }
		}

		#endregion

		#region CloseButtonSound

		/// <summary>
		/// A null default means no close sound, since Toast.PlaySound skips null names.
		/// </summary>
		const	string	c_strDefCloseButtonSound = null;
		string			m_strCloseButtonSound;
		
		[Browsable(true), DefaultValue(c_strDefCloseButtonSound), Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Sound")]
		[Description("Name of sound file to play when the close button is pressed.")]
		public string CloseButtonSound
		{
			get { return m_strCloseButtonSound; }
			set { m_strCloseButtonSound = value; }
		}

		#endregion

		#endregion

		#region Toast Timing Settings

		#region WaitTimeOut

		/// <summary>
		/// Longest time a toast stays in Waiting before Toast.DoState forces Leaving.
		/// </summary>
		TimeSpan	m_tsWaitTimeOut = TimeSpan.FromDays(3);

		[Browsable(true)]
		[Category("General")]
		[Description("For toast Methods that wait 'indefinitely' for input before they go away, " +
			"this value indicates how long we wait before we automatically close it.")]
		public TimeSpan	WaitTimeOut
		{
			get	{ return m_tsWaitTimeOut; }
			set	{ m_tsWaitTimeOut = value;}
		}

		#endregion

		#region WaitTime

		TimeSpan	m_tsWaitTime = TimeSpan.FromSeconds(3);

		[Browsable(true)]
		[Category("General")]
		[Description("For toast Methods that wait a short time before they go away, " +
			"this value indicates the length of that delay.")]
		public TimeSpan	WaitTime
		{
			get	{ return m_tsWaitTime; }
			set	{ m_tsWaitTime = value;}
		}

		#endregion

		#region MinTimeBetweenStarts

		/// <summary>
		/// Launch delays each start so starts are at least this far apart, counted from the
		/// previously booked start time.
		/// </summary>
		TimeSpan	m_tsMinTimeBetweenStarts = TimeSpan.FromSeconds(2);

		[Browsable(true)]
		[Category("Timing")]
		[Description("The minimum time between successive toast starts so people can see when there " +
			"are multiple launched at the same time.")] 
		public TimeSpan	MinTimeBetweenStarts
		{
			get	{ return m_tsMinTimeBetweenStarts; }
			set	{ m_tsMinTimeBetweenStarts = value;}
		}

		#endregion

		#region SerializeStarts

		/// <summary>
		/// When true, Start queues a toast while another is active, and it starts once the earlier
		/// one reaches Done or Aborted.
		/// </summary>
		bool		m_bSerializeStarts = true;

		[Browsable(true)]
		[Category("Timing")]
		[Description("Determines whether each toast item will wait for the previous one to complete before starting.")] 
		public bool	SerializeStarts
		{
			get { return m_bSerializeStarts; }
			set { m_bSerializeStarts = value;}
		}

		#endregion

		#region TimerResolution

		/// <summary>
		/// Milliseconds; Toast.Start copies it into the update timer once, so later changes here do
		/// not reach a running toast.
		/// </summary>
		const	int		c_iDefTimerResolution = 20;
		int				m_iTimerResolution = c_iDefTimerResolution;
		
		[Browsable(true), DefaultValue(c_iDefTimerResolution)]
		[Category("Timing")]
		[Description("The time in milliseconds between successive updates to the toast method implementing the " +
			"current toast operation.")] 
		public int TimerResolution
		{
			get { return m_iTimerResolution; }
			set { m_iTimerResolution = value; }
		}

		#endregion

		#endregion

		#region Toast Misc Settings

		#region CloseButton

		/// <summary>
		/// Copied to the frame's ControlBox in Toast.Start; the close button is how a user
		/// dismisses the frame.
		/// </summary>
		const	bool	c_bDefCloseButton = true;
		bool			m_bCloseButton = c_bDefCloseButton;

		[Browsable(true), DefaultValue(c_bDefCloseButton)]
		[Category("General")]
		[Description("Whether the frame will show its close button allowing the user to dismiss it.")] 
		public bool CloseButton
		{
			get { return m_bCloseButton; }
			set { m_bCloseButton = value; }
		}

		#endregion

		#region TopMost

		/// <summary>
		/// Copied to Frame.TopMost in Toast.Start.
		/// </summary>
		const	bool	c_bDefTopMost = false;
		bool			m_bTopMost = false;

		[Browsable(true), DefaultValue(c_bDefTopMost)]
		[Category("General")]
		[Description("Whether the frame will be top most.  WARNING: this causes activation and may steal the focus.")] 
		public bool TopMost
		{
			get { return m_bTopMost; }
			set { m_bTopMost = value; }
		}

		#endregion

		#endregion
	}
}
