/*
 * Trace filter that lets an event through only when its message starts with the configured Source
 * text, ignoring case; the event type and the other arguments are not examined.
 */
using System;
using System.Diagnostics;

namespace AlraVia.Orca.P2PDelivery.Utilities.TraceLogger
{
    public class TraceEventTypeFilter : TraceFilter
    {
        private string source;

        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        public TraceEventTypeFilter(string source)
        {
            this.source = source;
        }

        public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
        {
            // Uses the Source property, not the source parameter; a null message returns false.
            return formatOrMessage != null && formatOrMessage.StartsWith(Source, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
