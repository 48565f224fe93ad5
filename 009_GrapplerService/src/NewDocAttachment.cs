/*
 * Entity type mapped by the context's NewDocAttachments set, holding one attachment row and a
 * virtual NewDoc reference that can load on demand.
 */
using System;

namespace GrapplerService
{
    public class NewDocAttachment
    {
        public long handle { get; set; }
        public Nullable<long> NewDocHandle { get; set; }
        public string Dir { get; set; }
        public string FileName { get; set; }
        public string Password { get; set; }
        public Nullable<bool> Native { get; set; }
        public string NativeFileName { get; set; }
        public Nullable<bool> AltBody { get; set; }
        /// <summary>
        /// Unlike most columns here this is a plain bool, so an unset value is stored as false.
        /// </summary>
        public bool DeleteSource { get; set; }
        public Nullable<bool> Lib { get; set; }
        public string Usage { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
    
        public virtual NewDoc NewDoc { get; set; }
    }
}
