using System;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Filters documents by folder view, send job and transmit time; null bounds leave that end open.
    /// </summary>
    public class DocumentWhere
    {
        public DocumentFilter Filter { get; set; }

        public string JobId { get; set; }

        public DateTime? MinTransmitTime { get; set; }

        public DateTime? MaxTransmitTime { get; set; }
    }
}
