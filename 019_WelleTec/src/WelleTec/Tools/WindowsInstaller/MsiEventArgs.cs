/*
 * Event argument types for Windows Installer callbacks, plus a parser that turns a raw progress
 * message into a typed progress event. ParseMessageRaw extracts up to four numbered fields from
 * the message text. ParseMessage then picks a concrete MsiProgressEventArgs subclass from the
 * first field and fills it from the remaining fields. Handled on the shared base lets a handler
 * mark an event as dealt with.
 */
using System;
using System.Text.RegularExpressions;

namespace WelleTec.Tools.WindowsInstaller
{
	#region MsiEventArgs Class
	public abstract class MsiEventArgs : EventArgs
	{
		#region Private Members
		private bool handled;
		#endregion

		#region Protected Constructors
		protected MsiEventArgs()
		{
		}
		#endregion

		#region Public Properties

		public bool Handled
		{
			get
			{
				return handled;
			}

			set
			{
				handled = value;
			}
		}
		#endregion
	}
	#endregion

	#region MsiProgressEventArgs Class
	public abstract class MsiProgressEventArgs : MsiEventArgs
	{
		#region Protected Constructors
		protected MsiProgressEventArgs()
		{
		}
		#endregion

		#region Public Static Methods

		/// <summary>
		/// Parses a raw message string passed by the Windows Installer operation
		/// and returns the four numbers contained within.
		/// </summary>
		/// <param name="message">
		/// The raw message string to parse.
		/// </param>
		/// <returns>
		/// All 4 numeric parameters of the raw message string, in their order,
		/// or null if the message is empty.
		/// </returns>
		public static int[] ParseMessageRaw(string message)
		{
			int[] parameters = null;

			if (!string.IsNullOrEmpty(message))
			{
				// Matches one digit, a colon, whitespace, a number and trailing whitespace. For
				// example, "1: 2 2: 25 3: 0 4: 1 " yields 2, 25, 0, 1. A field with no whitespace
				// after it, such as a final "4: 1" at the very end, is not matched and stays 0.
				Regex reg = new Regex(@"\d:\s\d+\s");
				MatchCollection matches = reg.Matches(message);

				// A non-empty message with no matching fields still returns an array of four
				// zeros, not null.
				parameters = new int[4];
				foreach (Match m in matches)
				{
					// The field number is the single leading digit; 0 and 5 to 9 are skipped.
					// Substring(2) keeps the surrounding spaces, which int.Parse accepts.
					int index = int.Parse(m.Value.Substring(0, 1));
					if (index >= 1 && index <= 4)
						parameters[index - 1] = int.Parse(m.Value.Substring(2));
				}
			}

			return parameters;
		}

        public static MsiProgressEventArgs ParseMessage(string message)
		{
			MsiProgressEventArgs retEventArgs = null;
			
			int[] parameters = ParseMessageRaw(message);

			if (parameters != null)
			{
				// A message type with no case here yields null, just as an empty message does.
				switch ((MsiProgressMessageType) parameters[0])
				{
					case MsiProgressMessageType.Reset:
						// Any nonzero direction or state value is folded to 1 before the enum
						// cast, so only 0 and 1 ever reach the enums.
						retEventArgs = new MsiProgressResetEventArgs(parameters[1], (MsiProgressDirection) (parameters[2]==0 ? 0 : 1), 
							(MsiProgressExecutionState) (parameters[3]==0 ? 0 : 1));
						break;
					case MsiProgressMessageType.Action:
						// Only exactly 1 sets the flag; any other value, such as 2, gives false.
						retEventArgs = new MsiProgressActionEventArgs(parameters[1], parameters[2] == 1);
						break;
					case MsiProgressMessageType.Report:
						retEventArgs = new MsiProgressReportEventArgs(parameters[1]);
						break;
					case MsiProgressMessageType.Increment:
						retEventArgs = new MsiProgressAdditionEventArgs(parameters[1]);
						break;
				}
			}
			
			return retEventArgs;
		}
		#endregion
	}
	#endregion

	#region MsiProgressActionEventArgs
	/// <summary>
	/// Carries the two values of an Action progress message: the tick count per action data item
	/// and whether that count is to be used.
	/// </summary>
	public class MsiProgressActionEventArgs : MsiProgressEventArgs
	{
		#region Private Members
		private readonly int ticksPerActionData;
		private readonly bool useTicksPerActionData;
		#endregion

		#region Public Constructors
		public MsiProgressActionEventArgs (int ticksPerActionData, bool useTicksPerActionData)
		{
			this.ticksPerActionData = ticksPerActionData;
			this.useTicksPerActionData = useTicksPerActionData;
		}
		#endregion

		#region Public Properties
		public int TicksPerActionData
		{
			get
			{
				return ticksPerActionData;
			}
		}

		public bool UseTicksPerActionData
		{
			get
			{
				return useTicksPerActionData;
			}
		}
		#endregion
	}
	#endregion
}
