/*
 * Parses and holds an inclusive port range whose first port is never above its last, and
 * classifies how two ranges relate so that overlapping or adjacent ones can be joined. Both
 * constructors normalise the order through EnsureCorrectOrder. Compare feeds CanBeMerged, and
 * Merge expects CanBeMerged to have returned true first.
 */
namespace WelleTec.Install
{
using System;

using WelleTec.Tools.Localization;

public class PortRange
{
    private static readonly Localizer loc = new Localizer();

    private int first;
    private int last;

    /// <summary>
    /// Port range in form N-M where N is first port and M is last port
    /// </summary>
    public PortRange(string range)
    {
        // Any failure in here is rethrown with the original text, including a null range, a
        // missing number such as "5-", or a negative port like "-5-10" that splits into three
        // parts.
        try {
            var s = range.Split('-');
            if (s.Length == 2) {
                this.first = int.Parse(s[0]);
                this.last = int.Parse(s[1]);
            } else
                throw new Exception(loc.Get("TooManyDashes", "Only one '-' is allowed."));
        } catch (Exception ex) {
            throw new Exception(String.Format(loc.Get("InvalidPortRange", "Invalid port range '{0}': {1}"), range, ex.Message));
        }

        // Reversed input such as "90-80" is stored as 80-90.
        EnsureCorrectOrder();
    }

    public PortRange(int first, int last)
    {
        this.first = first;
        this.last = last;

        EnsureCorrectOrder();
    }

    public int First
    {
        get { return this.first; }
    }

    public int Last
    {
        get { return this.last; }
    }

    private void EnsureCorrectOrder()
    {
        if (this.first > this.last) {
            var tmp = this.first;
            this.first = this.last;
            this.last = tmp;
        }
    }

    public override string ToString()
    {
        return String.Format("{0}-{1}", this.first, this.last);
    }

    /// <summary>
    /// The branches are tested in order. A range lying inside other, such as 10-20 against 5-30,
    /// passes none of the earlier tests and gets PartialOverlap from the fourth.
    /// </summary>
    public PortRangeComparison Compare(PortRange other)
    {
        if (this.first == other.First  &&  this.last == other.Last) {
            return PortRangeComparison.Exact;
        }
        else if (this.first <= other.First  &&  this.last >= other.First) {
            if (this.last >= other.Last) {
                return PortRangeComparison.FullyContained;
            } else {
                return PortRangeComparison.PartialOverlap;
            }
        }
        else if (this.first <= other.Last   &&  this.last >= other.Last) {
            if (this.first <= other.First) {
                return PortRangeComparison.FullyContained;
            } else {
                return PortRangeComparison.PartialOverlap;
            }
        }
        else if (this.first >= other.First  &&  this.last <= other.Last) {
            return PortRangeComparison.PartialOverlap;
        }
        else {
            return PortRangeComparison.NoOverlap;
        }
    }

    public bool CanBeMerged(PortRange other)
    {
        if ( this.Compare(other) != PortRangeComparison.NoOverlap) {
            return true;
        } else if (this.last+1 == other.First  ||  this.first-1 == other.Last) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Merges two ranges together. Assumes that CanBeMerged has returned true on the two ranges.
    /// </summary>
    /// <param name="other"></param>
    public void Merge(PortRange other)
    {
        // Takes the outer bounds, so 1-5 merged with 6-9 becomes 1-9.
        this.first = Math.Min(this.first, other.first);
        this.last = Math.Max(this.last, other.last);
    }
}

}
