/*
 * Maps one user folder row for the entity context, linked to its owning User through the virtual
 * navigation property; StringLength validation caps FolderName at 260 characters.
 */
namespace GrapplerService
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    public class UserFolder
    {
        public int handle { get; set; }

        public int? Owner { get; set; }

        public long? Flags { get; set; }

        public long? Type { get; set; }

        [StringLength(260)]
        public string FolderName { get; set; }

        public long ID { get; set; }

        public long? ParentID { get; set; }

        public Guid ObjectGuid { get; set; }

        public virtual User User { get; set; }
    }
}
