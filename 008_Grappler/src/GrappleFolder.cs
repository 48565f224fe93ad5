/*
 * Plain folder node linked to its parent through ParentId, with no data contract attributes.
 */
namespace Grappler
{
    public class GrappleFolder
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public bool IsBuiltIn { get; set; }
    }
}
