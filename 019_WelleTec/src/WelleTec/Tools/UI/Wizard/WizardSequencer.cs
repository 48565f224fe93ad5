using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Wizard
{
	/// <summary>
	/// Walks the tree of sequences for a WizardControl. Sequences yielded by a sequence are stacked
	/// and started when they need it; a finished sequence hands the last result back to its parent.
	/// An exception or cancellation goes to the innermost sequence first and up the stack while no
	/// sequence handles it. Once a handler's pages are done the wizard ends, and the control's
	/// Error holds what ended it.
	/// </summary>
	public class WizardSequencer
	{
		private readonly Stack<WizardSequence> sequences = new Stack<WizardSequence>();
		private WizardControl control;
		private Exception error;
		private bool anyPageShown;

		public bool IsStarted
		{
			get { return this.control != null; }
		}

		public void Start(WizardControl owner, WizardSequence startingSequence)
		{
			this.control = owner;
			this.sequences.Clear();
			this.error = null;
			this.anyPageShown = false;
			this.Push(startingSequence);
		}

		private void Push(WizardSequence sequence)
		{
			this.sequences.Push(sequence);
			if (sequence.NeedsStart)
				sequence.Start(this);
		}

		/// <summary>
		/// Returns the page to show next, or null when the wizard has ended.
		/// </summary>
		public IWizardPage MoveNext(WizardResult result, Exception exception)
		{
			bool childYielded = false;
			if (exception != null)
				this.error = exception;
			while (this.sequences.Count > 0)
			{
				WizardSequence top = this.sequences.Peek();
				bool isFirstPage;
				Exception outgoing;
				IWizardSequencable next = top.MoveNext(childYielded, result, exception, out isFirstPage, out outgoing);
				exception = null;
				childYielded = false;
				if (next != null)
				{
					if (!next.IsPage)
					{
						this.Push(next.GetSequence());
						continue;
					}
					IWizardPage page = next.GetPage();
					// Nothing lies before the wizard's first page, so Back is off there.
					if (!this.anyPageShown || (isFirstPage && top.PreventBackFromFirstPage))
						page.DisableBack();
					this.anyPageShown = true;
					return page;
				}
				this.sequences.Pop();
				childYielded = top.YieldedAtLeastOnePage;
				if (outgoing != null)
				{
					this.error = exception = outgoing;
					result = WizardResult.None;
				}
				else if (this.error != null)
				{
					// A sequence still holding the error has shown its handler pages.
					if (top.NeedsStart)
						break;
					exception = this.error;
					result = WizardResult.None;
				}
			}
			this.sequences.Clear();
			this.control.Error = this.error;
			return null;
		}

		public IWizardButtons CurrentButtons
		{
			get { return this.control.CurrentButtons; }
		}

		public Control TopLevelControl
		{
			get { return this.control.TopLevelControl ?? this.control; }
		}

		public WizardPageFrame GetFrame(Type frameType)
		{
			return this.control.GetFrame(frameType);
		}

		public bool DebugMode
		{
			get { return this.control.DebugMode; }
			set { this.control.DebugMode = value; }
		}

		public bool ConfirmCancellation
		{
			get { return this.control.ConfirmCancellation; }
			set { this.control.ConfirmCancellation = value; }
		}

		public WizardCancellationConfirmationHandler CancellationConfirmationHandler
		{
			get { return this.control.CancellationConfirmationHandler; }
			set { this.control.CancellationConfirmationHandler = value; }
		}
	}
}
