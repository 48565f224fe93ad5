/*
 * Serializable list of items plus a TotalCount that is set separately from the list length.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    [DebuggerDisplay("Count={Items.Count}, TotalCount={TotalCount}")]
    public class ResultSet<T>
    {
        /// <summary>
        /// Starts with an empty Items list and a TotalCount of 0. The exporter relies on this when
        /// nothing is requested.
        /// </summary>
        public ResultSet()
        {
            Items = new List<T>();
        }

        public ResultSet(IEnumerable<T> items, int totalCount)
        {
            // ToList takes a snapshot, so later changes to the source sequence do not alter Items.
            Items = items.ToList();
            TotalCount = totalCount;
        }

        [DataMember]
        public int TotalCount { get; set; }

        [DataMember]
        public List<T> Items { get; set; }
    }
}
