using System;
using System.Linq;
using System.Globalization;
using Grappler;

namespace GrapplerService
{
    /// <summary>
    /// Serves library documents. The list call is limited to the caller's group, but the single
    /// lookup is not.
    /// </summary>
    public class GrappleLibraryDocumentService : IGrappleLibraryDocumentService
    {
        /// <summary>
        /// OwnerId must parse as an int, and exactly one user must have that handle, or Single
        /// throws. Only documents linked to the user's group with both flag bits 0x10 and 0x04 set
        /// are returned.
        /// </summary>
        public GrappleResultSet<GrappleLibraryDocument> Get(GrappleApiPrincipal grappleApiPrincipal, int? skip, int? take)
        {
            // this is a user scope call, rather than a global, so filter down to LibDocuments for this user
            var ownerId = int.Parse(grappleApiPrincipal.Identity.OwnerId);

            using (var db = new WelleTecEntities(true))
            {
                // sort by handle because that's the most efficient index
                // really there is no reliable way to sort these things in any meaningful way...
                IQueryable<LibraryDocument> results = db.LibraryDocuments
                    .OrderBy(l => l.handle);

                // need the group, so figure that out
                var ownerGroupId = db.Users.Single(u => u.handle == ownerId).GroupID;
                // we should exclude any library documents that are not shared with the user's group
                results = results.Where(l => !l.GroupLibDocs.All(g => g.GroupHandle != ownerGroupId)
                // the second and third requirements are part of checking the flags
                    && (l.Flags & 0x10) > 0
                    && (l.Flags & 0x04) > 0);

                // final set of constraints
                var page = results;

                // Paging applies only to page. TotalCount below counts the whole filtered set: 25
                // matches with skip 20, take 10 gives 5 items and a TotalCount of 25.
                if (skip.HasValue)
                    page = page.Skip(skip.Value);

                if (take.HasValue)
                    page = page.Take(take.Value);

                // ToList runs the query before the Select, so the C# mapping runs in memory. Count
                // is a second query and must run before the context is disposed.
                return new GrappleResultSet<GrappleLibraryDocument>
                {
                    Items = page.ToList().Select(ToGalagaLibraryDocument).ToList(),
                    TotalCount = results.Count()
                };
            }
        }

        /// <summary>
        /// No group or flag filter here. The id must parse as an int, and First throws when no
        /// document matches.
        /// </summary>
        public GrappleLibraryDocument GetSingle(string id)
        {
            using (var db = new WelleTecEntities(true))
            {
                var handle = int.Parse(id);

                var result = db.LibraryDocuments.First(p => p.handle == handle);

                return ToGalagaLibraryDocument(result);
            }
        }

        /// <summary>
        /// A null Flags counts as 0, so every Can/Is flag comes out false. A null NumPages gives 0
        /// and null dates give DateTime.MinValue.
        /// </summary>
        private static GrappleLibraryDocument ToGalagaLibraryDocument(LibraryDocument libraryDocument)
        {
            var flags = libraryDocument.Flags ?? 0;

            return new GrappleLibraryDocument
            {
                Id = libraryDocument.handle.ToString(CultureInfo.InvariantCulture),
                Description = libraryDocument.Description,
                Pages = libraryDocument.NumPages ?? 0,
                Filename = libraryDocument.Filename,

                CanUseFromLan = (flags & 0x200L) > 0,
                CanUseFromWeb = (flags & 0x10L) > 0,
                CanUseFromFod = (flags & 0x08L) > 0,
                IsInCatalog = (flags & 0x40L) > 0,

                CatalogPassword = libraryDocument.FodPassword,
                Activation = libraryDocument.EmbargoDate ?? default(DateTime),
                Expiration = libraryDocument.ExpireDate ?? default(DateTime),
            };
        }
    }
}
