/*
 * Chains several wizard enumerators into one and flattens each child's pages into a single lazy
 * stream. WizardEnumeratorCollection is also an ordinary mutable collection over a wrapped list.
 * After each child's pages run out, it reads the sequence's MostRecentResult: on Back it steps to
 * the previous child, on Next to the following one, and on anything else it stops.
 * WizardEnumeratorSequence turns any enumerator or pager delegate into a WizardSequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Wizard {
	public class WizardEnumeratorCollection: ICollection<IWizardEnumerator>, IWizardEnumerator {
		private readonly IList<IWizardEnumerator> collection;
		private int currentIndex;

		public WizardEnumeratorCollection(): this(new List<IWizardEnumerator>()) {
		}

		/// <summary>
		/// The list is stored as given, not copied, so changes made through either reference are
		/// seen by both.
		/// </summary>
		public WizardEnumeratorCollection(IList<IWizardEnumerator> collection) {
			this.collection = collection;
			this.currentIndex = 0;
		}

		#region ICollection<IWizardEnumerator> Members

		public void Add(IWizardEnumerator item) {
			this.collection.Add(item);
		}

		public void Clear() {
			this.collection.Clear();
		}

		public bool Contains(IWizardEnumerator item) {
			return this.collection.Contains(item);
		}

		public void CopyTo(IWizardEnumerator[] array, int arrayIndex) {
			this.collection.CopyTo(array, arrayIndex);
		}

		public bool Remove(IWizardEnumerator item) {
			return this.collection.Remove(item);
		}

		public int Count {
			get {
				return this.collection.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		#endregion

		#region IWizardEnumerator Members

		public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence) {
			if(this.collection.Count == 0) {
				yield break;
			}
			// Entering on Back starts from the last child, so backing into this collection resumes
			// at its end; with 3 children, currentIndex becomes 2.
			if(sequence.MostRecentResult == WizardResult.Back) {
				this.currentIndex = this.collection.Count - 1;
			} else {
				this.currentIndex = 0;
			}
			bool done = false;
			while(!done) {
				IEnumerator<IWizardSequencable> enumerator = this.collection[this.currentIndex].Pages(sequence).GetEnumerator();
				try {
					while(enumerator.MoveNext()) {
						IWizardSequencable val = enumerator.Current;
						yield return val;
					}
				} finally {
					enumerator.Dispose();
				}
				// Once a child is exhausted, the latest result picks the direction, and stepping
				// below 0 or past Count - 1 ends the whole enumeration.
				if(sequence.MostRecentResult == WizardResult.Back) {
					if(--this.currentIndex < 0) {
						done = true;
					}
				} else if(sequence.MostRecentResult == WizardResult.Next) {
					if(++this.currentIndex >= this.collection.Count) {
						done = true;
					}
				} else {
					// no continuation wanted, escape
					done = true;
				}
			}
		}

		#endregion

		IEnumerator<IWizardEnumerator> IEnumerable<IWizardEnumerator>.GetEnumerator() {
			return this.collection.GetEnumerator();
		}

		public IEnumerator GetEnumerator() {
			return ((IEnumerable<IWizardEnumerator>)this).GetEnumerator();
		}
	}

	public class WizardEnumeratorSequence: WizardSequence {
		private readonly WizardPager pager;

		public WizardEnumeratorSequence(IWizardEnumerator enumerator) {
			this.pager = new WizardPager(enumerator.Pages);
		}

		public WizardEnumeratorSequence(WizardPager pager) {
			this.pager = pager;
		}

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence) {
			return this.pager(sequence);
		}
	}
}
