/*
 * Holds a generic history detail: a type code, a user ID, an error code, eight numeric slots and
 * six string slots, all linked to a parent History. Unlike the other history details here, it has
 * no ToString override, so it formats only as its type name.
 */
using System;

namespace GrapplerService
{
    public class HistoryGeneric
    {
        public Nullable<long> GenType { get; set; }
        public string UserID { get; set; }
        public Nullable<long> ErrCode { get; set; }
        public Nullable<long> Number1 { get; set; }
        public Nullable<long> Number2 { get; set; }
        public Nullable<long> Number3 { get; set; }
        public Nullable<long> Number4 { get; set; }
        public Nullable<long> Number5 { get; set; }
        public Nullable<long> Number6 { get; set; }
        public Nullable<long> Number7 { get; set; }
        public Nullable<long> Number8 { get; set; }
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public string String4 { get; set; }
        public string String5 { get; set; }
        public string String6 { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }
    }
}
