/*
 * Links one Group to one LibraryDocument through GroupHandle and LibDocHandle, with a handle of
 * its own.
 */
namespace GrapplerService
{
    public class GroupLibDoc
    {
        public int GroupHandle { get; set; }
        public int LibDocHandle { get; set; }
        public int handle { get; set; }
    
        public virtual Group Group { get; set; }
        public virtual LibraryDocument LibraryDocument { get; set; }
    }
}
