using System.Globalization;
using System.Linq;
using Fax.WebApi.Connector;
using ItemDescriptor = Fax.WebApi.ItemDescriptor;
using Grappler;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    public class GrappleDocumentFolderService : IGrappleDocumentFolderService
    {
        public ResultSet<DocumentFolder> Get(GrappleApiPrincipal grappleApiPrincipal)
        {
            // OwnerId must be a decimal integer string; otherwise int.Parse throws before the
            // context is opened.
            var ownerHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            using (var db = new WelleTecEntities(true))
            {
                IQueryable<UserFolder> folders = db.UserFolders;
                folders = folders.Where(folder => folder.User.handle == ownerHandle);
                // There is no paging here. TotalCount runs a second query over the same filtered
                // set and matches the Items count when no rows change between the two queries.
                return new ResultSet<DocumentFolder>
                {
                    Items = folders.ToList().Select(ToDocumentFolder).ToList(),
                    TotalCount = folders.Count()
                };
            }
        }

        public DocumentFolder GetSingle(GrappleApiPrincipal grappleApiPrincipal, string id)
        {
            var ownerHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            var folderId = int.Parse(id);
            using (var db = new WelleTecEntities(true))
            {
                // Single throws InvalidOperationException both when no folder has this id and when
                // the folder belongs to another owner, so the caller cannot tell the two cases
                // apart.
                var folder = db.UserFolders.Single(query =>
                            query.ID == folderId &&
                            query.User.handle == ownerHandle);
                return ToDocumentFolder(folder);
            }
        }

        private static DocumentFolder ToDocumentFolder(UserFolder folder)
        {
            // Reads folder.User, so that link must be available. ParentId is empty for a null or
            // non-positive parent: 0 gives "" and 7 gives "7". Every capability is true, IsTrash
            // is false and the single sort option matches DefaultSortId.
            var df = new DocumentFolder
            {
                Id = folder.ID.ToString(CultureInfo.InvariantCulture),
                DisplayName = folder.FolderName,
                ParentId = folder.ParentID.HasValue && folder.ParentID.Value > 0
                    ? folder.ParentID.ToString()
                    : "",
                UserId = folder.User.UserID,
                CanCancel = true,
                CanDelete = true,
                CanEmpty = true,
                CanForwardExternally = true,
                CanForwardInternally = true,
                CanPrint = true,
                CanResend = true,
                CanRetry = true,
                CanRoute = true,
                CanSave = true,
                CanSendNow = true,
                CanUndelete = true,
                DefaultSortDescending = false,
                DefaultSortId = "TransmitCompleteTime",
                IsTrash = false,
                Filter = DocumentFilter.None,
                SortOptions = new[]
                {
                    new ItemDescriptor
                    {
                        Description = "Date/Time",
                        Value = "TransmitCompleteTime"
                    }
                }
            };
            // This is the only per-folder difference in the result: only the trash folder's id is
            // marked as built in.
            if (folder.ID == (long) FOLDER.F_TRASH)
            {
                df.IsBuiltIn = true;
            }
            return df;
        }
    }
}
