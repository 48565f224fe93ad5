/*
 * Holds one billing code: an integer handle, optional flags, two billing info strings, a
 * description and an optional object GUID.
 */
using System;

namespace GrapplerService
{
    public class BillingCode
    {
        public int handle { get; set; }
        public System.Nullable<long> Flags { get; set; }
        public string BillInfo1 { get; set; }
        public string BillInfo2 { get; set; }
        public string Description { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
    }
}
