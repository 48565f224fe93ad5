/*
 * Entity type mapped by the context's Notes set: a text row whose Documents set starts empty and
 * is virtual for lazy loading.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class Note
    {
        public Note()
        {
            this.Documents = new HashSet<Document>();
        }

        public int handle { get; set; }
        public string Text { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
    
        public virtual ICollection<Document> Documents { get; set; }
    }
}
