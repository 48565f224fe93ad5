namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Specifies the method by which <see cref="System.ComponentModel.BackgroundWorker"/>
	/// generates progress notifications.
	/// </summary>
	public enum BackgroundWorkerProgressMode
	{
		/// <summary>
		/// Specifies that progress updates reported to the worker's <see cref="System.ComponentModel.BackgroundWorker.ReportProgress(int)"/>
		/// method are subject to a minimum progress interval which is based on the step size of progress updates.
		/// </summary>
		/// <remarks>
		/// This method has the advantage that when updates happen rapidly,
		/// potentially hundreds of times or more per second, we won't flood
		/// the event queue with events waiting to be handled. It has the
		/// disadvantage that when work is actually slow, the progress updates
		/// might come too far apart to keep a smooth animation experience.
		/// </remarks>
		ProgressChangedEvents = 0,

		/// <summary>
		/// Specifies that progress updates reported to the worker's <see cref="System.ComponentModel.BackgroundWorker.ReportProgress(int)"/>
		/// method are translated to real time.
		/// </summary>
		/// <remarks>
		/// This method has the advantage that all progress updates are handled
		/// as quickly as possible, which means that persons monitoring this type
		/// of worker progress get the most up-to-date delta possible. It has the
		/// disadvantage of flooding the event queue.
		/// </remarks>
		RealTime = 1,

		/// <summary>
		/// Specifies that only the worker's progress messages are shown; the bar does not advance
		/// with elapsed time.
		/// </summary>
		MessagesOnly = 2,
	}
}
