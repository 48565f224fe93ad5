/*
 * A base for wizard sequences that pull pages or nested sequences lazily from a subclass's Pages
 * iterator, one step per MoveNext call. Start must run first to bind the sequencer and reset
 * per-run state. MoveNext then advances the iterator and records the incoming result so the
 * iterator can read MostRecentResult as it resumes. An exception from the iterator, unwrapped if
 * it arrives as a WizardExceptionWrapper, switches to a handler iterator from GetCancelHandler or
 * GetExceptionHandler; with no handler, a non-cancel exception is passed out to the caller.
 * Properties backed by the sequencer throw until Start has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace WelleTec.Tools.UI.Wizard {
	public abstract class WizardSequence: IWizardSequencable, IWizardEnumerator {
		private WizardSequencer sequencer;
		private MyState state;
		private IEnumerator<IWizardSequencable> enumerator;
		private WizardResult mostRecentResult;
		private Exception error;
		private bool yieldedAtLeastOnePage;
		private bool startedAtLeastOnce;
		private bool preventBackFromFirstPage;

		protected WizardSequence() {
			this.Reset();
		}

		/// <summary>
		/// Clears all state, including the startedAtLeastOnce and preventBackFromFirstPage flags,
		/// which Start leaves alone.
		/// </summary>
		private void Reset() {
			this.sequencer = null;
			this.state = MyState.None;
			this.enumerator = null;
			this.mostRecentResult = WizardResult.None;
			this.error = null;
			this.yieldedAtLeastOnePage = false;
			this.startedAtLeastOnce = false;
			this.preventBackFromFirstPage = false;
		}

		/// <summary>
		/// Restarting keeps startedAtLeastOnce, so OnStart receives true only on the first start;
		/// clearing error here lets NeedsStart become false again.
		/// </summary>
		public void Start(WizardSequencer owner) {
			this.sequencer = owner;
			this.state = MyState.None;
			this.mostRecentResult = WizardResult.None;
			this.error = null;
			this.enumerator = null;
			this.yieldedAtLeastOnePage = false;

			this.OnStart(!this.startedAtLeastOnce);
			this.startedAtLeastOnce = true;
			this.state = MyState.Started;
		}

		protected virtual void OnStart(bool firstTime) {
			// hook
		}

		public abstract IEnumerable<IWizardSequencable> Pages(WizardSequence sequence);

		public IWizardSequencable MoveNext(bool subSequenceYieldedAtLeastOnePage, WizardResult incomingResult, Exception incomingException,
			out bool isFirstPage, out Exception outgoingException) {

			// Calls are valid only after Start, and once the sequence is completed only Back may
			// re-enter, which rebuilds the iterator because completion set it to null.
			if(this.state == MyState.None) {
				throw new InvalidOperationException("Sequence has not been started.");
			} else if(this.state == MyState.Completed && incomingResult != WizardResult.Back) {
				throw new InvalidOperationException("Sequence has already reached the end so only 'Back' would be valid.");
			}
			this.state = MyState.Enumerating;

			outgoingException = null;
			// The flag accumulates, so if a nested sequence showed a page, this sequence's next
			// page is not reported as the first.
			this.yieldedAtLeastOnePage |= subSequenceYieldedAtLeastOnePage;

			IWizardSequencable nextPageOrSequence = null;
			isFirstPage = false;

			// The main iterator runs only when no error is being handled, and an exception passed
			// in from a child skips it and goes straight to handling.
			if(this.error == null) {
				Exception exception = incomingException;
				if(exception == null) {
					try {
						if(this.enumerator == null) {
							this.enumerator = this.Pages(this).GetEnumerator();
						}
						nextPageOrSequence = this.GetNext(incomingResult, false);
						if(nextPageOrSequence != null && nextPageOrSequence.IsPage) {
							if(!this.yieldedAtLeastOnePage) {
								isFirstPage = true;
							}
							this.yieldedAtLeastOnePage = true;
						}
					} catch(WizardExceptionWrapper exWrapper) {
						exception = exWrapper.Original;
					} catch(Exception ex) {
						exception = ex;
					}
				}
				if(exception != null) {
					this.mostRecentResult = WizardResult.None;
					// Cleared so that the handler block below starts the new handler iterator at
					// once instead of treating the same exception as incoming again.
					incomingException = null;
					this.error = exception;
					if(exception is WizardCancelledException) {
						// A cancellation with no handler is dropped: error is reset, the
						// enumerator stays null, and null is returned without any outgoing
						// exception.
						this.enumerator = this.GetCancelHandler(exception);
						if(this.enumerator == null) {
							this.error = null;
						}
					} else {
						this.enumerator = this.GetExceptionHandler(exception);
						if(this.enumerator == null) {
							outgoingException = exception;
						}
					}
				}
			}
			// A handler iterator keeps running on later calls while error stays set; an exception
			// thrown inside it ends handling and is passed out.
			if(this.error != null && this.enumerator != null && outgoingException == null) {
				Exception exception = incomingException;
				if(exception == null) {
					try {
						nextPageOrSequence = this.GetNext(incomingResult, true);
					} catch(WizardExceptionWrapper exWrapper) {
						exception = exWrapper.Original;
					} catch(Exception ex) {
						exception = ex;
					}
				}
				if(exception != null) {
					this.mostRecentResult = WizardResult.None;
					this.enumerator = null;
					outgoingException = exception;
				}
			}

			return nextPageOrSequence;
		}

		/// <summary>
		/// The result is stored before advancing because the iterator reads MostRecentResult as it
		/// resumes.
		/// </summary>
		private IWizardSequencable GetNext(WizardResult incomingResult, bool isExceptionEnumerator) {
			IWizardSequencable nextPageOrSequence = null;
			this.mostRecentResult = incomingResult;
			if(this.enumerator.MoveNext()) {
				nextPageOrSequence = this.enumerator.Current;
				if(nextPageOrSequence == null) {
					throw new Exception("Nothing was returned as the next point in the sequence.");
				}
			} else {
				// An exhausted handler iterator is left in place with state unchanged, while an
				// exhausted main iterator is dropped and, unless moving Back, marks the sequence
				// Completed.
				if(!isExceptionEnumerator) {
					this.enumerator = null;
					if(incomingResult != WizardResult.Back) {
						this.state = MyState.Completed;
					}
				}
			}

			return nextPageOrSequence;
		}

		public bool NeedsStart {
			[DebuggerStepThrough]
			get {
				// True before the first Start, after completion, or while an error is being
				// handled.
				return (this.state == MyState.None) || (this.state == MyState.Completed) || this.error != null;
			}
		}

		public bool IsCompleted {
			[DebuggerStepThrough]
			get {
				return (this.state == MyState.Completed);
			}
		}

		public bool YieldedAtLeastOnePage {
			get {
				return this.yieldedAtLeastOnePage;
			}
		}

		public virtual IEnumerator<IWizardSequencable> GetExceptionHandler(Exception e) {
			// none by default
			return null;
		}

		public virtual IEnumerator<IWizardSequencable> GetCancelHandler(Exception e) {
			// none by default
			return null;
		}

		public WizardResult MostRecentResult {
			get {
				return this.mostRecentResult;
			}
		}

		public bool PreventBackFromFirstPage {
			get {
				return this.preventBackFromFirstPage;
			}
			set {
				this.preventBackFromFirstPage = value;
			}
		}

		/// <summary>
		/// Each read builds a new empty sequence, so every caller gets its own instance.
		/// </summary>
		public static EmptyWizardSequence EmptySequence {
			get {
				return new EmptyWizardSequence();
			}
		}

		public IWizardButtons CurrentButtons {
			get {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot get CurrentButtons prior to OnStart being called.");
				}
				return this.sequencer.CurrentButtons;
			}
		}

		public Control TopLevelControl {
			get {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot get CurrentButtons prior to OnStart being called.");
				}
				return this.sequencer.TopLevelControl;
			}
		}

		public WizardPageFrame GetFrame(Type frameType) {
			if(this.sequencer == null) {
				throw new InvalidOperationException("Cannot get CurrentFrame prior to OnStart being called.");
			}
			return this.sequencer.GetFrame(frameType);
		}

		protected bool DebugMode {
			[DebuggerStepThrough]
			get {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot get DebugMode prior to OnStart being called.");
				}
				return this.sequencer.DebugMode;
			}
			[DebuggerStepThrough]
			set {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot set DebugMode prior to OnStart being called.");
				}
				this.sequencer.DebugMode = value;
			}
		}

		protected bool ConfirmCancellation {
			[DebuggerStepThrough]
			get {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot get ConfirmCancellation prior to OnStart being called.");
				}
				return this.sequencer.ConfirmCancellation;
			}
			[DebuggerStepThrough]
			set {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot set ConfirmCancellation prior to OnStart being called.");
				}
				this.sequencer.ConfirmCancellation = value;
			}
		}

		public WizardCancellationConfirmationHandler CancellationConfirmationHandler {
			get {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot get CancellationConfirmationHandler prior to OnStart being called.");
				}
				return this.sequencer.CancellationConfirmationHandler;
			}
			set {
				if(this.sequencer == null) {
					throw new InvalidOperationException("Cannot set CancellationConfirmationHandler prior to OnStart being called.");
				}
				this.sequencer.CancellationConfirmationHandler = value;
			}
		}

		#region IWizardSequencable Members

		/// <summary>
		/// A sequence is not a page, so GetPage throws and GetSequence returns the sequence itself.
		/// </summary>
		bool IWizardSequencable.IsPage {
			[DebuggerStepThrough]
			get {
				return false;
			}
		}

		[DebuggerStepThrough]
		IWizardPage IWizardSequencable.GetPage() {
			throw new InvalidOperationException("Cannot get a page from a sequence.");
		}

		[DebuggerStepThrough]
		WizardSequence IWizardSequencable.GetSequence() {
			return this;
		}

		#endregion

		/// <summary>
		/// None until Start, Started after it, Enumerating once MoveNext runs, and Completed when
		/// the main iterator ends on a step that is not Back.
		/// </summary>
		private enum MyState {
			None,
			Started,
			Enumerating,
			Completed
		}
	}
}
