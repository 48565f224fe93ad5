using System;

namespace WelleTec.Tools
{
	#region ProcesssInfoCollectionOperationArgs Class
	/// <summary>
	/// The base class for <see cref="ProcessInfo"/>/<see cref="ProcessInfoCollection"/>
	/// event args.
	/// </summary>
	public abstract class ProcesssInfoCollectionOperationArgs
	{
		#region Public Members
		/// <summary>
		/// The current operation's iteration index.
		/// </summary>
		public int Iteration;

		/// <summary>
		/// The total number of iterations that this operation should take.
		/// </summary>
		public int Count;

		/// <summary>
		/// The percent complete for this operation.
		/// </summary>
		/// <value>
		/// An integer from 0 to 100 representing the percentage of completion
		/// of this operation.
		/// </value>
		/// <remarks>
		/// This number is totally independent of <see cref="Iteration"/> and
		/// <see cref="Count"/>.
		/// </remarks>
		public int Percent;

		/// <summary>
		/// The <see cref="ProcessInfo"/> instance that the interation is currently
		/// working with.
		/// </summary>
		public ProcessInfo Info;

		/// <summary>
        /// A string describing the operation currently being performed, and also
		/// potentially the thread or part of the app that is causing this message.
		/// </summary>
		public string Message;

		/// <summary>
		/// The number of currently running components.
		/// </summary>
		/// <remarks>
		/// This field is provided as a shortcut to reduce the number of suboperations
		/// that clients must take to calculate this value. When the event is raised,
		/// the collection's state will have already been refreshed as appropriate,
		/// so that collection may be directly inspected for the same information.
		/// </remarks>
		public int NumRunning;

		/// <summary>
		/// The number of currently stopped components.
		/// </summary>
		/// <remarks>
		/// This field is provided as a shortcut to reduce the number of suboperations
		/// that clients must take to calculate this value. When the event is raised,
		/// the collection's state will have already been refreshed as appropriate,
		/// so that collection may be directly inspected for the same information.
		/// </remarks>
		public int NumStopped;

		/// <summary>
		/// Flags whether or not this operation is ending.
		/// </summary>
		/// <value>
		/// true if this operation is about to end, and false otherwise.
		/// </value>
		public bool Ending;
		#endregion

		#region Protected Constructors
		/// <summary>
		/// Protected, so only derived progress or error args can be created.
		/// </summary>
		protected ProcesssInfoCollectionOperationArgs()
		{
		}
		#endregion
	}
	#endregion

	#region ProcessInfoCollectionOperationErrorArgs Class
	/// <summary>
	/// Provides the <see cref="System.Exception"/> that has occurred during an 
	/// <see cref="ProcessInfoCollection"/> operation, and permits the client 
	/// to <see cref="ProcessInfoCollectionOperationErrorAction">specify whether or not the operation should be aborted or continued</see>.
	/// </summary>
	public class ProcessInfoCollectionOperationErrorArgs : ProcesssInfoCollectionOperationArgs
	{
		#region Public Members
		/// <summary>
		/// The <see cref="System.Exception"/> that the operation has just encountered.
		/// </summary>
		public Exception Error;

		/// <summary>
		/// Allows the client to mutate the behavior of the parent operation.
		/// </summary>
		/// <value>
		/// The <see cref="ProcessInfoCollectionOperationErrorAction"/> that the operation will attempt to use.
		/// </value>
		public ProcessInfoCollectionOperationErrorAction Action;
		#endregion

		#region Public Constructors
		/// <summary>
		/// Constructs a new instance of <see cref="ProcessInfoCollectionOperationErrorArgs"/>.
		/// </summary>
		/// <param name="baseArgs">
		/// The instance of <see cref="ProcesssInfoCollectionOperationArgs"/> to copy from.
		/// </param>
		/// <param name="error">
		/// The <see cref="Exception"/> that has occurred.
		/// </param>
		/// <param name="defaultAction">
		/// The default action to initialize <see cref="Action"/> with.
		/// </param>
		public ProcessInfoCollectionOperationErrorArgs(
			ProcesssInfoCollectionOperationArgs baseArgs,
			Exception error,
			ProcessInfoCollectionOperationErrorAction defaultAction
			)
		{
			// Every base field is copied so the error args carry the operation's current state. A
			// field added to the base class must be copied here too, or it stays at its default.
			Iteration	= baseArgs.Iteration;
			Count		= baseArgs.Count;
			Percent		= baseArgs.Percent;
			Info		= baseArgs.Info;
			Message		= baseArgs.Message;
			NumRunning	= baseArgs.NumRunning;
			NumStopped	= baseArgs.NumStopped;
			Ending		= baseArgs.Ending;

			Error		= error;
			// Action starts at the caller's default, and a handler may replace it before the
			// operation reads it back.
			Action		= defaultAction;
		}
		#endregion
	}
	#endregion

	#region ProcessInfoCollectionOperationProgressArgs Class
	/// <summary>
	/// Uses the standard <see cref="ProcesssInfoCollectionOperationArgs"/> 
	/// block as the progress event arguments (mere re-encapsulation).
	/// </summary>
	public class ProcessInfoCollectionOperationProgressArgs : ProcesssInfoCollectionOperationArgs
	{
		#region Public Constructors
		/// <summary>
		/// Adds nothing to the base, but gives progress events a type distinct from error events.
		/// </summary>
		public ProcessInfoCollectionOperationProgressArgs()
		{
		}
		#endregion
	}
    #endregion
}
