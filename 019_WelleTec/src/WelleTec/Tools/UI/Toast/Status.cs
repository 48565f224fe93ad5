namespace WelleTec.Tools.UI.Toast
{
	/// <summary>
	/// Specifies an operational status for this instance of <see cref="Popup"/>.
	/// </summary>
	public enum Status
	{
		/// <summary>
		/// This instance hasn't progressed beyond the constructor.
		/// </summary>
		None,

		/// <summary>
		/// This instance has been queued by the <see cref="ToastManager"/>
		/// and is waiting for its place to show.
		/// </summary>
		Queued,

		/// <summary>
		/// This instance is ready to be executed but has not started
		/// executing yet.
		/// </summary>
		Pending,

		/// <summary>
		/// This instance is starting work but hasn't finished setting
		/// its initial state.
		/// </summary>
		Starting,

		/// <summary>
		/// This instance is animating on stage before visible.
		/// </summary>
		Entering,

		/// <summary>
		/// This instance is sitting on-stage waiting for user action.
		/// </summary>
		Waiting,

		/// <summary>
		/// This instance is sitting on-stage but has been received by the user and will not auto-close.
		/// </summary>
		Pinned,

		/// <summary>
		/// This instance is animating off stage and about to close.
		/// </summary>
		Leaving,

		/// <summary>
		/// This instance has done its work and has closed itself.
		/// </summary>
		Done,

		/// <summary>
		/// This instance has been aborted by the <see cref="ToastManager"/>.
		/// It may or may not have done its work.
		/// </summary>
		Aborted,
	}
}
