using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using WelleTec.Tools.Localization;
using System.Runtime.InteropServices;

namespace WelleTec.Install
{
    /// <summary>
    /// Represents a range of network ports.
    /// </summary>
    [ComVisible(false)]              
    public class PortRange
    {
        private static readonly Localizer loc = new Localizer();
        
        private int first;
        private int last;

        /// <summary>
        /// Creates a new <see cref="PortRange"/> from a string. 
        /// </summary>
        /// <param name="range">The range to build from, in the form "first-last".</param>
        public PortRange(string range)
        {
            // A null range throws on Split and is also caught here, so it too is reported as an
            // invalid port range.
            try
            {
                string[] parts = range.Split('-');
                // "80" gives one part and "1-2-3" gives three, so both fail here. A leading minus,
                // as in "-5-10", splits into three parts as well.
                if (parts.Length == 2)
                {
                    first = int.Parse(parts[0]);
                    last = int.Parse(parts[1]);
                }
                else
                {
                    throw new Exception(loc.Get("TooManyDashes", "Only one '-' is allowed."));
                }
            }
            catch(Exception Ex)
            {
                // Parse failures, such as "a-b" or a number past int range, are rewrapped here
                // with the input text. Values are not limited to valid port numbers, so "0-99999"
                // is accepted.
                throw new Exception(string.Format(loc.Get("InvalidPortRange", "Invalid port range '{0}': {1}"), range, Ex.Message));
            }
            
            EnsureCorrectOrder();
        }
        
        /// <summary>
        /// Creates a new <see cref="PortRange"/> from two ports.
        /// </summary>
        /// <param name="first">The first port in the range.</param>
        /// <param name="last">The last port in the range.</param>
        public PortRange(int first, int last)
        {
            this.first = first;
            this.last = last;
            
            EnsureCorrectOrder();
        }

        /// <summary>
        /// Gets the first port in the range.
        /// </summary>
        /// <value>The first port in the range.</value>
        [ComVisible(false)]
        public int First
        {
            [ComVisible(false)]
            get
            {
                return this.first;
            }
        }

        /// <summary>
        /// Gets the last port in the range.
        /// </summary>
        /// <value>The last port in the range.</value>
        [ComVisible(false)]
        public int Last
        {
            [ComVisible(false)]
            get
            {
                return this.last;
            }
        }
        
        /// <summary>
        /// Keeps first &lt;= last after every constructor, so Compare, CanBeMerged and Merge can
        /// assume an ordered range; "26000-25000" becomes 25000-26000.
        /// </summary>
        private void EnsureCorrectOrder()
        {
            if (this.first > this.last)
            {
                int temp = this.first;
                this.first = this.last;
                this.last = temp;
            }
        }
        
        /// <summary>
        /// Gets a string representation suitable for a command line, in the form "first-last".
        /// </summary>
        /// <returns>A string representation suitable for a command line, in the form "first-last".</returns>
        /// <example>
        /// For example, "110-110" or "25000-26000".
        /// </example>
        [ComVisible(false)]
        public override string ToString()
        {
            return string.Format("{0}-{1}", this.first, this.last);
        }
        
        /// <summary>
        /// Compares two ranges.
        /// </summary>
        /// <param name="other">The other range.</param>
        /// <returns>A <see cref="PortRangeComparison"/> value indicating if and how the two ranges overlap.</returns>
        [ComVisible(false)]
        public PortRangeComparison Compare(PortRange other)
        {
            // The result is not symmetric: when other strictly contains this range, the result is
            // PartialOverlap rather than FullyContained. For 10-20 against 5-30 the result is
            // PartialOverlap.
            if (this.first == other.First && this.last == other.Last)
            {
                return PortRangeComparison.Exact;
            }
            
            // This branch is reached when other starts inside this range; if this also reaches
            // other's end, other lies fully inside this one.
            if (this.first <= other.First && this.last >= other.First)
            {
                if (this.last >= other.Last)
                {
                    return PortRangeComparison.FullyContained;
                }
                return PortRangeComparison.PartialOverlap;
            }
            
            // This branch is reached when other ends inside this range but starts before it, so
            // the inner test only passes when the starts match, which the branch above already
            // caught.
            if (this.first <= other.Last && this.last >= other.Last)
            {
                if (this.first <= other.First)
                {
                    return PortRangeComparison.FullyContained;
                }
                return PortRangeComparison.PartialOverlap;
            }
            
            if (this.first >= other.First && this.last <= other.Last)
            {
                return PortRangeComparison.PartialOverlap;
            }
            
            return PortRangeComparison.NoOverlap;
        }
        
        /// <summary>
        /// Determines if this range can be merged into another range, if they overlap or are adjacent.
        /// </summary>
        /// <param name="other">The other range to merge with.</param>
        /// <returns><c>true</c> if the two ranges can be merged; otherwise, <c>false</c>.</returns>
        [ComVisible(false)]
        public bool CanBeMerged(PortRange other)
        {
            // Any result other than NoOverlap means the two ranges share at least one port.
            if (this.Compare(other) != PortRangeComparison.NoOverlap)
            {
                return true;
            }
            
            // Adjacent ranges count as mergeable, so 100-199 and 200-300 can be joined into
            // 100-300.
            if (this.last + 1 == other.First || this.first - 1 == other.Last)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Updates the current range to be bigger so that it includes the other range, too.
        /// </summary>
        /// <param name="other">The other range to merge with.</param>
        [ComVisible(false)]
        public void Merge(PortRange other)
        {
            // Merge does not check CanBeMerged; joining 10-20 with 50-60 gives 10-60, which also
            // covers ports 21-49 that were in neither range.
            this.first = Math.Min(this.first, other.first);
            this.last = Math.Max(this.last, other.last);
        }
    }

    /// <summary>
    /// This is a collection of <see cref="PortRange"/> objects.
    /// </summary>
    [ComVisible(false)]
    public class PortRangeCollection : Collection<PortRange>
    {
        /// <summary>
        /// Adds a range of item onto the collection.
        /// </summary>
        /// <param name="ranges">The ranges to add.</param>
        [ComVisible(false)]
        public void AddRange(IEnumerable<PortRange> ranges)
        {
            foreach (PortRange range in ranges)
            {
                this.Add(range);
            }
        }
        
        /// <summary>
        /// Removes all ranges that occur both in the collection and in the parameter collection.
        /// </summary>
        /// <param name="ranges">The ranges to search for.</param>
        /// <returns>The number of items removed from the collection.</returns>
        [ComVisible(false)]
        public int RemoveMatching(IEnumerable<PortRange> ranges)
        {
            // Matches are collected first because removing items from the collection while
            // enumerating it would throw.
            List<PortRange> toDelete = new List<PortRange>();
            foreach (PortRange myRange in this)
            {
                bool willDelete = false;
                foreach (PortRange deletingRange in ranges)
                {
                    // Only exact matches are removed; overlapping or containing ranges stay in the
                    // collection.
                    if (myRange.Compare(deletingRange) == PortRangeComparison.Exact)
                    {
                        willDelete = true;
                        break;
                    }
                }
                
                if (willDelete)
                {
                    toDelete.Add(myRange);
                }
            }
            
            foreach (PortRange rangeToDelete in toDelete)
            {
                // Remove drops the first entry equal by reference; toDelete holds the collection's
                // own objects, so each one found is removed.
                this.Remove(rangeToDelete);
            }
            
            return toDelete.Count;
        }
    }
}
