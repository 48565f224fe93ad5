/*
 * Describes a cover sheet by file name, cover sheet id and description, with server and object
 * GUIDs that are both required here.
 */
using System;

namespace GrapplerService
{
    public class CoverSheet
    {
        public int handle { get; set; }
        public string FileName { get; set; }
        public string CoverSheetID { get; set; }
        public string Description { get; set; }
        public System.Guid ServerGUID { get; set; }
        public System.Guid ObjectGuid { get; set; }
    }
}
