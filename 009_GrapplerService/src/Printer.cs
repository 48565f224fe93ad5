/*
 * Entity type mapped by the context's Printers set. It is one flat row with no navigation
 * properties, and every column except handle is nullable, so unset values are stored as null.
 */
using System;

namespace GrapplerService
{
    public class Printer
    {
        public int handle { get; set; }
        public Nullable<long> Flags { get; set; }
        public string NetPrintID { get; set; }
        public string Description { get; set; }
        public string ServerName { get; set; }
        public string QueueName { get; set; }
        public Nullable<short> PrinterType { get; set; }
        public Nullable<short> Spooled { get; set; }
        public Nullable<short> NovellFormType { get; set; }
        public Nullable<short> DefSize { get; set; }
        public Nullable<short> DefSource { get; set; }
        public Nullable<System.Guid> ServerGUID { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
    }
}
