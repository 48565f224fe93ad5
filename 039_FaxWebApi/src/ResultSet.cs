/*
 * One page of a query result: the items, the total count, and the paging values Skipped and Top.
 * Items starts as an empty list and Links starts null.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Fax.WebApi
{
    [DebuggerDisplay("Count={Items.Count}, TotalCount={TotalCount}")]
    public class ResultSet<T>
    {
        public ResultSet()
        {
            Items = new List<T>();
        }
        public int TotalCount { get; set; }
        public int Skipped { get; set; }
        public int Top { get; set; }
        public List<T> Items { get; set; }
        public Link[] Links { get; set; }
    }
}
