using System.Collections.Generic;
using System.Diagnostics;

namespace Grappler
{
    /// <summary>
    /// Represents a list of results with metadata that indicates the total size of the query that resulted in this list.
    /// </summary>
    [DebuggerDisplay("Count={Items.Count}, TotalCount={TotalCount}")]
    public class GrappleResultSet<T>
    {
        /// <summary>
        /// The total number of items in the result set to which this instance belongs.
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// The items in this instance.
        /// </summary>
        public List<T> Items { get; set; }
    }
}
