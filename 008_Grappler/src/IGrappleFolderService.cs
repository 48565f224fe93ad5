/*
 * Folder lookups as a composable IQueryable, or one by id; it carries no WCF attributes.
 */
using System.Linq;

namespace Grappler
{
    public interface IGrappleFolderService
    {
        IQueryable<GrappleFolder> Get();
        GrappleFolder Get(string id);
    }
}
