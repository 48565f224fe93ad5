namespace WelleTec.Install
{

using System.Collections.ObjectModel;
using System.Collections.Generic;

public class PortRangeCollection : Collection<PortRange>
{
    public void AddRange(IEnumerable<PortRange> ranges)
    {
        foreach (var r in ranges) {
            this.Add(r);
        }
    }

    /// <summary>
    /// Only exact first and last matches are removed. Returns how many entries were removed,
    /// counting each duplicate in this collection.
    /// </summary>
    public int RemoveMatching(IEnumerable<PortRange> ranges)
    {
        var tmp = new List<PortRange>();

        // Find all matches
        foreach (var pr in this) {
            bool removeMatch = false;

            foreach (var pr2 in ranges) {
                if (pr.Compare(pr2) == PortRangeComparison.Exact) {
                    removeMatch = true;
                    break;
                }
            }

            // Do not remove "in place" since that will modify the collection causing us to fail
            // because the collection "was modified" while enumerating...
            if (removeMatch)
                tmp.Add(pr);
        }

        // Remove the matches
        foreach (var pr in tmp) {
            // Remove uses reference equality, so it deletes the exact instance found above.
            this.Remove(pr);
        }

        return tmp.Count;
    }
}

}
