/*
 * Holds one name/value tag attached to a Document through DocumentID, along with a server GUID.
 */
using System;

namespace GrapplerService
{
    public class DocumentTag
    {
        public long ID { get; set; }
        public int DocumentID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public System.Guid ServerGUID { get; set; }
    
        public virtual Document Document { get; set; }
    }
}
