/*
 * Merges child wizard enumerators into one source of pages, running each child's pages in turn. At
 * the start and after each child, it reads the sequence's latest result to choose which way to
 * step, so paging can move forward or backward across children. The class is also a mutable
 * collection of those children, kept in the list it is given.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardEnumeratorCollection
        : ICollection<IWizardEnumerator>, IWizardEnumerator
	{
		private readonly IList<IWizardEnumerator> collection;
		private int currentIndex;

		public WizardEnumeratorCollection()
			: this(new List<IWizardEnumerator>())
		{
		}

		public WizardEnumeratorCollection(IList<IWizardEnumerator> collection)
		{
			// The list reference is stored as is, so later changes the caller makes to that list
			// show up here.
			this.collection = collection;
			currentIndex = 0;
		}

		#region IWizardEnumerator Members

		#region ICollection<IWizardEnumerator> Members

		public void Add(IWizardEnumerator item)
		{
			collection.Add(item);
		}

		public void Clear()
		{
			collection.Clear();
		}

		public bool Contains(IWizardEnumerator item)
		{
			return collection.Contains(item);
		}

		public void CopyTo(IWizardEnumerator[] array, int arrayIndex)
		{
			collection.CopyTo(array, arrayIndex);
		}

		public bool Remove(IWizardEnumerator item)
		{
			return collection.Remove(item);
		}

		public int Count
		{
			get { return collection.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Each enumeration starts at the last child if the latest result is Back, so stepping back
		/// into this group begins at its end, and otherwise at the first child. After a child runs
		/// out of pages, Back moves down one and Next moves up one; any other result ends the run.
		/// For example, with three children and Next at index 2, the index becomes 3 and the run
		/// stops.
		/// </summary>
		public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			if (collection.Count == 0)
				yield break;

			// page direction can change at any time...
			if (sequence.MostRecentResult == WizardResult.Back)
			{
				// start at end
				currentIndex = collection.Count - 1;
			}
			else
			{
				currentIndex = 0;
			}

			bool noMorePages = false;
			while (!noMorePages)
			{
				foreach (IWizardSequencable page in collection[currentIndex].Pages(sequence))
					yield return page;

				if (sequence.MostRecentResult == WizardResult.Back)
				{
					// go backwards one
					if (--currentIndex < 0)
						noMorePages = true;
				}
				else if (sequence.MostRecentResult == WizardResult.Next)
				{
					// go forwards one
					if (++currentIndex >= collection.Count)
						noMorePages = true;
				}
				else
				{
					noMorePages = true;
				}
			}
		}


		#endregion

		#region IEnumerable Members

		IEnumerator<IWizardEnumerator> IEnumerable<IWizardEnumerator>.
			GetEnumerator()
		{
			return collection.GetEnumerator();
		}

		/// <summary>
		/// Forwards to the explicit generic enumerator, so both walk the same stored list.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<IWizardEnumerator>) this).GetEnumerator();
		}

		#endregion
	}
}
