/*
 * Holds one server's configuration, keyed by ServerGUID: optional flags, billing descriptions,
 * bump data and run date, required-field byte arrays, a cluster GUID and a server key.
 */
using System;

namespace GrapplerService
{
    public class Configuration
    {
        public System.Guid ServerGUID { get; set; }
        public string BumpData { get; set; }
        public System.Nullable<long> Flags { get; set; }
        /// <summary>
        /// Both required-field arrays are kept as raw bytes, and nothing in this class reads their
        /// contents.
        /// </summary>
        public byte[] ReqFieldsSend { get; set; }
        public byte[] ReqFieldsRec { get; set; }
        public string BillDesc1 { get; set; }
        public string BillDesc2 { get; set; }
        public System.Nullable<short> VerifyCodes { get; set; }
        public System.Nullable<System.DateTime> BumpRunDate { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
        public System.Nullable<int> FSRunning { get; set; }
        public string ServerKey { get; set; }
        public System.Nullable<System.Guid> ClusterGUID { get; set; }
    }
}
