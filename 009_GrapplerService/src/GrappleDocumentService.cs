/*
 * Serves fax documents stored in the WelleTec database: it lists and searches them, renders pages
 * and whole documents, and moves them between folders, users and destinations. Each public call
 * opens its own WelleTecEntities context to read or update Document, DocFile, User and History
 * rows. Any work on the fax files themselves goes through RFApi32 calls made on a NativeApiHandle
 * for the local machine. The private helpers build the shared pieces: owner filtering, text
 * search, ordering, the mapping from a Document row to a GrappleDocument with its status and
 * condition, and page metadata read from images unpacked into temporary folders.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Fax;
using Fax.Imaging;
using Fax.Imaging.Tiff;
using Fax.IO;
using Grappler;
using WelleTec.Api.Common;
using WelleTec.Tools.Configuration;
using VicManaged;
using FAXSTAT = WelleTec.Api.Common.RFApi32.FAXSTAT;
using STATUS_TYPE = WelleTec.Api.Common.RFApi32.STATUS_TYPE;

#endregion

namespace GrapplerService
{
    /// <summary>
    /// Every method takes document and user ids as strings and parses them with int.Parse, so an id
    /// that is not numeric throws FormatException before any database or native work starts.
    /// </summary>
    public class GrappleDocumentService : IGrappleDocumentService
    {
        /// <summary>
        /// The G3-to-TIFF interface is set up here, once per instance, so that the RFApi32.G3ToTiff
        /// call in Import can run later on this instance.
        /// </summary>
        public GrappleDocumentService()
        {
            // set G3tiff interface
            RFApi32.InitG3ToTiff();
        }

        /// <summary>
        /// Builds one IQueryable in stages: hidden documents are dropped first, then the owner,
        /// job, status filter and search text narrow it, and then it is ordered. The count is taken
        /// on that filtered and ordered query, while the returned items come from a copy with Skip
        /// and Take applied. For example, 42 matches with skip 20 and take 10 give 10 items and a
        /// TotalCount of 42.
        /// </summary>
        public GrappleResultSet<GrappleDocument> Get(string ownerId, GrappleDocumentWhere grapplerWhere, int? skip, int? take, GrappleDocumentOrder order, string find)
        {
            // The context stays open until the result is built, because ToGrappleDocument reads
            // related rows such as Histories, DocFile and User from each document.
            using (var database = new WelleTecEntities(true))
            {
                IQueryable<Document> faxes = database.Documents;

                // exclude hidden faxes
                faxes = faxes.Where(doc => ((doc.Flags.Value & DocumentFlags.FAX_IS_HIDDEN) == 0));

                // Filter for owner
                if (!string.IsNullOrWhiteSpace(ownerId))
                {
                    // A null, empty or whitespace ownerId leaves the owner unrestricted, so
                    // documents of every owner are included.
                    faxes = GetForOwnerQuery(ownerId, faxes);
                }

                // Filter for job if specified
                if (!string.IsNullOrWhiteSpace(grapplerWhere.JobId))
                {
                    // SingleOrDefault throws if more than one DocFile has this JobID. If none has
                    // it, the method returns an empty set at once and skips the filter, search and
                    // ordering steps.
                    int jobId = int.Parse(grapplerWhere.JobId);
                    DocFile jobFile = database.DocFiles.SingleOrDefault(j => j.JobID == jobId);
                    if (jobFile == null)
                    {
                        return new GrappleResultSet<GrappleDocument> {Items = new List<GrappleDocument>(), TotalCount = 0};
                    }
                    // Documents belong to a job through DocFileDBA, which is compared with the
                    // handle of the job's DocFile.
                    faxes = faxes.Where(d => d.DocFileDBA == jobFile.handle);
                }

                // Filter for status
                switch (grapplerWhere.Filter)
                {
                case GrappleDocumentFilter.All:
                    // All keeps every row; the Where adds no condition.
                    faxes = faxes.Where(doc => true);
                    break;

                case GrappleDocumentFilter.Successful:
                    faxes = faxes.Where(d => d.Status == RFStatus.RF_STATUS_SUCCESS);
                    break;

                case GrappleDocumentFilter.Partial:
                    faxes = faxes.Where(d => d.Status == RFStatus.RF_SOMESENT);
                    break;

                case GrappleDocumentFilter.Unread:
                    // Unread needs three things: the received bit set, the unread bit set, and a
                    // folder other than trash.
                    faxes = faxes.Where(doc => (doc.Flags.Value & DocumentFlags.FAX_IS_RECEIVED_BIT) != 0 && (doc.Flags.Value & DocumentFlags.FAX_IS_UNREAD_BIT) != 0 && doc.FolderIndex != (int) FolderIndex.FAX_TRASH);
                    break;

                case GrappleDocumentFilter.MonitorFaxReceived:
                    faxes = faxes.Where(doc => (doc.Flags.Value & DocumentFlags.FAX_IS_RECEIVED_BIT) != 0);
                    if (grapplerWhere.MinTransmitTime.HasValue)
                    {
                        // The time window is checked against the latest TRDateTime among the
                        // document's histories that have a HistoryTRX. The lower bound is
                        // exclusive and the upper bound inclusive. For example, with min 09:00 and
                        // max 10:00, a latest transmit at 10:00 is kept and one at 09:00 is
                        // dropped. A missing max leaves the window open upward.
                        faxes = faxes.Where(
                            doc =>
                            doc.Histories.Where(h => h.HistoryTRX != null).Max(h => h.TRDateTime) > grapplerWhere.MinTransmitTime &&
                            (!grapplerWhere.MaxTransmitTime.HasValue || doc.Histories.Where(h => h.HistoryTRX != null).Max(h => h.TRDateTime) <= grapplerWhere.MaxTransmitTime));
                    }
                    break;

                case GrappleDocumentFilter.Outbox:
                    // Outbox holds documents that were not received, are not in trash, and whose
                    // status is anything other than success.
                    faxes = faxes.Where(
                        doc =>
                        doc.Status != RFStatus.RF_STATUS_SUCCESS && ((doc.Flags.Value & DocumentFlags.FAX_IS_RECEIVED_BIT) == 0) && doc.FolderIndex != (int) FolderIndex.FAX_TRASH);
                    break;

                case GrappleDocumentFilter.Pending:
                    faxes = faxes.Where(doc => false);
                    break;

                case GrappleDocumentFilter.Trash:
                    // Trash is matched only by folder index, so received and sent documents both
                    // appear here.
                    faxes = faxes.Where(doc => doc.FolderIndex == (int) FolderIndex.FAX_TRASH);
                    break;

                case GrappleDocumentFilter.Inbox:
                    // Inbox here holds documents that were not received, finished with success,
                    // and are outside the trash folder. Received documents never match this
                    // filter.
                    faxes = faxes.Where(
                        doc =>
                        doc.Status == RFStatus.RF_STATUS_SUCCESS && ((doc.Flags.Value & DocumentFlags.FAX_IS_RECEIVED_BIT) == 0) && doc.FolderIndex != (int) FolderIndex.FAX_TRASH);
                    break;

                case GrappleDocumentFilter.MonitorFaxSuccessful:
                    faxes = faxes.Where(doc => true);
                    break;

                case GrappleDocumentFilter.MonitorFaxPartial:
                    faxes = faxes.Where(doc => true);
                    break;
                }

                // Apply search text if it exists and has a value
                if (!string.IsNullOrWhiteSpace(find))
                {
                    // Search text is applied after the status filter and before ordering, so the
                    // count, the ordering and paging all see only rows that match the text.
                    faxes = Find(faxes, find);
                }

                // Order by
                faxes = OrderBy(faxes, order);

                // Skip and Take.
                IQueryable<Document> docs = faxes;
                // Skip is applied before Take, so skip 20 with take 10 returns rows 21 to 30 of
                // the ordered set.
                if (skip.HasValue)
                {
                    docs = docs.Skip(skip.Value);
                }
                if (take.HasValue)
                {
                    docs = docs.Take(take.Value);
                }

                // Return with a count of all the docs that met the criteria, no matter the Skip and Take parameters
                return new GrappleResultSet<GrappleDocument> {Items = docs.ToList().Select(ToGrappleDocument).ToList(), TotalCount = faxes.Count()};
            }
        }

        public GrappleDocument GetSingle(string id, bool includeTags)
        {
            int documentHandle = int.Parse(id);
            using (var database = new WelleTecEntities(true))
            {
                // Single throws InvalidOperationException when no document has this handle, rather
                // than returning null.
                return ToGrappleDocument(database.Documents.Where(doc => doc.handle == documentHandle).Single());
            }
        }

        /// <summary>
        /// Builds metadata for every page and then picks the one whose zero-based Page equals
        /// pageIndex. An index that matches no page makes Single throw.
        /// </summary>
        public GrappleDocumentPage GetPage(string id, int pageIndex, double? hdpi, double? vdpi, int? width, int? height)
        {
            // Passing null for skip and take makes GetPagesLocal return every page, so the lookup
            // can search all of them.
            return GetPagesLocal(id, hdpi, vdpi, width, height, null, null).Single(page => page.Page == pageIndex);
        }

        public GrappleResultSet<GrappleDocumentPage> GetPages(string id, double? hdpi, double? vdpi, int? width, int? height, int? skip, int? take)
        {
            // Paging happens in memory on the full page list. A missing skip counts as 0 and a
            // missing take as the whole list, while TotalCount always reports the full page count.
            List<GrappleDocumentPage> pages = GetPagesLocal(id, hdpi, vdpi, width, height, null, null).ToList();
            return new GrappleResultSet<GrappleDocumentPage> {Items = pages.Skip(skip ?? 0).Take(take ?? pages.Count).ToList(), TotalCount = pages.Count()};
        }

        /// <summary>
        /// Exports a document as a single TIFF or PDF. The cover page, if any, and each body page
        /// are copied from the fax server's outgoing directory into a fresh temporary folder.
        /// RFApi32 then merges them into one temporary output file, and that file's bytes are
        /// returned.
        /// </summary>
        public byte[] GetDocument(string id, GrappleDocumentFileFormat format)
        {
            int documentHandle = int.Parse(id);

            using (var database = new WelleTecEntities(true))
            {
                // Retrieve fax and page count
                Document document = database.Documents.Single(doc => doc.handle == documentHandle);

                // Create temporary directory
                string temprandom = Path.GetRandomFileName();
                // Path.GetRandomFileName gives each call its own folder under the system temp
                // path, so calls running at the same time do not share page files.
                using (var tempFolder = FileHelper.GetTempFolder(Path.Combine(Path.GetTempPath(), temprandom), true))
                {
                    // Copy all pages from the databse to the temp location
                    using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                    {
                        // Stays null when there is no cover, and that null is passed on to the
                        // converter together with a cover count of 0.
                        string tempfilecover = null;
                        short typeCoverTosave = 0;

                        // grab the cover pg if it exists
                        if (document.HasCover)
                        {
                            // The cover page file shares the FCS file's name and uses the .301
                            // extension.
                            string cover = Path.ChangeExtension(document.FCSFile, ".301");
                            RFApi32.ErrorToEx = RFApi32.RFaxFileRead(nativeHandle, RFApi32.LOGDIR.OUTGOING_DIRECTORY, cover, tempFolder);

                            tempfilecover = Path.Combine(tempFolder, cover);

                            // tiftoG3 uses 0 as cover pg, so add it as pg 1 here, so after the offset, it
                            // will be pg 0
                            typeCoverTosave = 1;
                        }

                        // Copy all the rest of the pages into one file

                        // 1 based
                        short totalGoodPages = (short) (document.DocFile.NumPages ?? 0);

                        // only write the good pages to the tif
                        for (uint i = 1; i <= totalGoodPages; i++)
                        {
                            // The extension for page i is produced by the native API.
                            // Path.ChangeExtension attaches it to the body file name, so each page
                            // is read from its own file.
                            var sb = new StringBuilder(50);
                            RFApi32.RFaxIntToImageExtVoid(i, sb);

                            string filenameTemp = Path.ChangeExtension(document.DocFile.BodyFilename, sb.ToString());
                            RFApi32.ErrorToEx = RFApi32.RFaxFileRead(nativeHandle, RFApi32.LOGDIR.OUTGOING_DIRECTORY, filenameTemp, tempFolder);
                        }

                        // This path, built from the bare body file name in the temp folder, is
                        // what the converters receive as the source of the body pages.
                        string tempAlltheG3 = Path.Combine(tempFolder, document.DocFile.BodyFilename);

                        // file to convert to
                        using (var tempOut = FileHelper.GetTempFile())
                        {
                            // convert and get bytes
                            RFApi32.ErrorToEx = format == GrappleDocumentFileFormat.Tiff
                                                    ? RFApi32.RFaxG3ToTiffEx(
                                                        tempfilecover, typeCoverTosave, tempAlltheG3, totalGoodPages, tempOut,
                                                        ProductInfo.ProductNameShort,
                                                        DateTime.Now.ToString(CultureInfo.InvariantCulture))
                                                    : RFApi32.RFaxG3ToPdfEx(
                                                        tempfilecover, typeCoverTosave, tempAlltheG3, totalGoodPages, tempOut,
                                                        ProductInfo.ProductNameShort,
                                                        DateTime.Now.ToString(CultureInfo.InvariantCulture));

                            // The bytes are read before the using block disposes the temporary
                            // output file.
                            return File.ReadAllBytes(tempOut);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does one of two things. If the owner's MOVE_TO_TRASH_FOLDER flag is set and the fax
        /// qualifies, the document is only moved to trash. Otherwise the fax is deleted through the
        /// native API. Both paths return true.
        /// </summary>
        public bool Delete(string id, bool? removeFiles)
        {
            int documentHandle = int.Parse(id);

            // check for deleted transmitted fax
            // need to ensure we are deleted from all user's views and change to trash folder
            bool bDel = false;
            using (var database = new WelleTecEntities(true))
            {
                Document fax = database.Documents.Where(doc => doc.handle == documentHandle).Single();
                database.Documents.Attach(fax);

                // A fax qualifies for the trash move only if it is outside trash and is either
                // received or in one of the listed final states, such as success, failed, partly
                // sent or halted by the user.
                if ((fax.User.UserFlags2 & UserFlags2.MOVE_TO_TRASH_FOLDER) != 0)
                {
                    if (fax.FolderIndex != (int) FolderIndex.FAX_TRASH &&
                        (fax.IsReceived || 
                         fax.FaxStatus == FAXSTAT.RF_STATUS_SUCCESS ||
                         fax.FaxStatus == FAXSTAT.RF_STATUS_FAILED ||
                         fax.FaxStatus == FAXSTAT.RF_SOMESENT ||
                         fax.FaxStatus == FAXSTAT.RF_STATUS_QUERYEND ||
                         fax.FaxStatus == FAXSTAT.RF_FINALDISC_CARR_ERR ||
                         fax.FaxStatus == FAXSTAT.RF_FINALDISC_CALLER_ERR ||
                         fax.FaxStatus == FAXSTAT.RF_FINALDISC_NETMAIL_ERR ||
                         fax.FaxStatus == FAXSTAT.RF_STATUS_HALTED_BY_USER)
                        )
                    {
                        bDel = true;
                        // Only the folder index changes here; the fax files stay in place, so
                        // UnDelete can bring the document back.
                        fax.FolderIndex = (int) FolderIndex.FAX_TRASH;
                        database.SaveChanges();
                    }
                }
            }

            // A document moved to trash returns here, before the native delete below, so no fax is
            // deleted in that case.
            if (bDel)
            {
                return true;
            }

            using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
            {
                // This is the path taken when the owner's flag is clear, when the fax is already
                // in trash, or when it has not reached one of the listed states.
                RFApi32.ErrorToEx = RFApi32.RFaxDeleteFax2(nativeHandle, (uint) documentHandle, (uint) FolderIndex.FAX_INBOX);
            }

            return true;
        }

        /// <summary>
        /// Deletes through the native API every document the principal owns in the trash folder,
        /// unless the user's EMPTY_TRASH_SUPPORT_DISABLED flag is set.
        /// </summary>
        public void EmptyTrash(GrappleApiPrincipal grappleApiPrincipal)
        {
            int owner = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            using (var database = new WelleTecEntities(true))
            {
                // Get the user
                if ((database.Users.Single(u => u.handle == owner).UserFlags & UserFlags.EMPTY_TRASH_SUPPORT_DISABLED) != 0L)
                {
                    return;
                }

                // The query covers only the principal's own documents, so trash rows of other
                // owners are never deleted.
                IQueryable<Document> trashDocs = database.Documents.Where(doc => doc.FolderIndex == (int) FolderIndex.FAX_TRASH && doc.OwnerID == owner);
                using (var NativeApiHandle = new NativeApiHandle(Environment.MachineName))
                {
                    // Rows are read from the open query as the loop runs, and each document is
                    // deleted with a separate native call.
                    foreach (Document doc in trashDocs)
                    {
                        RFApi32.ErrorToEx = RFApi32.RFaxDeleteFax2(NativeApiHandle, (uint) doc.handle, (uint) FolderIndex.FAX_INBOX);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the trash move made by Delete, putting the document into the inbox folder
        /// whatever folder it was in before. The change is made only when the owner's
        /// MOVE_TO_TRASH_FOLDER flag is set; otherwise the method does nothing.
        /// </summary>
        public void UnDelete(string id)
        {
            int documentHandle = int.Parse(id);

            using (var database = new WelleTecEntities(true))
            {
                Document fax = database.Documents.Where(doc => doc.handle == documentHandle).Single();
                database.Documents.Attach(fax);

                if ((fax.User.UserFlags2 & UserFlags2.MOVE_TO_TRASH_FOLDER) != 0)
                {
                    fax.FolderIndex = (int) FolderIndex.FAX_INBOX;
                    
                    database.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Sends one copy of the document, cover included, to the given printer. The request
        /// carries the principal's user id.
        /// </summary>
        public void Print(GrappleApiPrincipal grappleApiPrincipal, string id, string printerId)
        {
            using (var database = new WelleTecEntities(true))
            {
                int documentHandle = int.Parse(id);
                Document document = database.Documents.Single(d => d.handle == documentHandle);

                int owner = int.Parse(grappleApiPrincipal.Identity.OwnerId);
                User user = database.Users.Single(u => u.handle == owner);

                using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                {
                    // The page range spans the whole body. A document with a DocFile of 5 pages
                    // prints pages 1 to 5, while one without a DocFile gets a range of 0 to 0. The
                    // remaining numeric settings are passed as 0.
                    var printReq = new RFApi32.AUTOPRINTREQ
                    {
                        startpage = (short) ((document.DocFile == null) ? 0 : 1),
                        endpage = (short) ((document.DocFile != null && document.DocFile.NumPages.HasValue) ? document.DocFile.NumPages : 0),

                        printerid = printerId,
                        szUserID = user.UserID,

                        ucCopies = 1,
                        res = 0,
                        size = 0,
                        source = 0,
                        ucOutputBin = 0,
                        ucJobType = 0,
                        ucPriority = 0,
                        ucDuplex = 0,
                        printcover = 1, // print cover
                    };

                    RFApi32.ErrorToEx = RFApi32.RFaxPrintFax(nativeHandle, (uint) document.handle, ref printReq);
                }
            }
        }

        /// <summary>
        /// Route and Forward differ only in the bRoute value passed to MoveFaxToUser. In both, the
        /// string argument names the receiving user's handle and the principal is recorded as the
        /// sender.
        /// </summary>
        public void Route(GrappleApiPrincipal grappleApiPrincipal, string id, string userToRouteTo, string auditComment)
        {
            int owner = int.Parse(userToRouteTo);
            int sendingHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            MoveFaxToUser(id, auditComment, owner, sendingHandle, true);
        }

        public void Forward(GrappleApiPrincipal grappleApiPrincipal, string id, string userToForwardTo, string auditComment)
        {
            int owner = int.Parse(userToForwardTo);
            int sendingHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            MoveFaxToUser(id, auditComment, owner, sendingHandle, false);
        }

        /// <summary>
        /// Makes a new fax from the document through RFaxForwardFax2 and then starts it sending
        /// with RFaxKickFax, both under the principal's user id.
        /// </summary>
        public void ForwardToNewNumber(GrappleApiPrincipal grappleApiPrincipal, string id, string faxNumber)
        {
            int ownerHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
            int documentHandle = int.Parse(id);
            using (var database = new WelleTecEntities(true))
            {
                Document document = database.Documents.Single(d => d.handle == documentHandle);
                User user = database.Users.Single(u => u.handle == ownerHandle);
                using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                {
                    uint newFaxHandle;
                    RFApi32.ErrorToEx = RFApi32.RFaxForwardFax2(nativeHandle, (uint) document.handle, (ushort) document.FolderIndex.GetValueOrDefault(), true,
                                            false, null, "", user.UserID, out newFaxHandle);

                    // The destination of the new row is changed and saved before the kick, so
                    // sending starts with the new number in place. An empty or null number leaves
                    // the copy's destination as the forward set it.
                    if (!string.IsNullOrEmpty(faxNumber))
                    {
                        document = database.Documents.Single(d => d.handle == newFaxHandle);
                        document.Destination = faxNumber;
                        database.SaveChanges();
                    }
                    RFApi32.ErrorToEx = RFApi32.RFaxKickFax(nativeHandle, newFaxHandle, user.UserID);
                }
            }
        }

        /// <summary>
        /// Turns an uploaded image in the service temp folder into a fax document and returns the
        /// new document handle. The image is converted, split into page files and written to the
        /// fax server first. Only after that are the DocFile, Document and History rows added, so a
        /// failed conversion or write leaves no rows behind.
        /// </summary>
        public string Import(GalagaImportDocument importDocument)
        {
            using (var database = new WelleTecEntities(true))
            {
                // Get the full path, in the service directory so that we can verify that the file is
                // a tiff image
                string fullname = GetPathInFolder(ProductInfo.GetLogicalFolder("", ProductInfo.LogicalFolder.Temp), importDocument.FileName);

                // The page count read from the file becomes the DocFile's NumPages and the
                // HistoryTRX's GoodPageCount.
                int imageCount = TiffHelper.GetImageCount(fullname);

                int userHandle = int.Parse(importDocument.UserId);

                User user = database.Users.Single(u => u.handle == userHandle);

                var docFile = new DocFile(true)
                {
                    BodyFilename = importDocument.FileName,
                    NumPages = imageCount,
                    Links = 1
                };

                // The new document starts locked and unread, is placed in the inbox with success
                // status, and gets the received bit only when the import says so. For a received
                // fax the CSID is stored as the destination.
                var document = new Document(true)
                {
                    Destination = importDocument.IsReceived ? importDocument.Csid : importDocument.Destination,
                    Flags = DocumentFlags.FAX_IS_USER_DOC_BIT
                            | DocumentFlags.FAX_IS_STILL_LOCKED_BIT
                            | DocumentFlags.FAX_IS_UNREAD_BIT
                            | (importDocument.IsReceived ? DocumentFlags.FAX_IS_RECEIVED_BIT : 0L),
                    OwnerID = user.handle,

                    CreationTime = importDocument.CreationTime,
                    DelaySendUntilTime = importDocument.CreationTime,

                    ElapsedSendTime = (long) (importDocument.TransmissionTime - importDocument.CreationTime).TotalSeconds,
                    Status = RFStatus.RF_STATUS_SUCCESS,

                    FolderIndex = (int) FolderIndex.FAX_INBOX,

                    ServerGUID = ProductInfo.GetServerGuid(null)
                };

                string tempName = Path.GetRandomFileName();

                using (var tempFolder = FileHelper.GetTempFolder(Path.Combine(Path.GetTempPath(), tempName), true))
                {
                    // Combine the paths.  
                    string tempPath = Path.ChangeExtension(Path.Combine(tempFolder.Path, tempName), null);

                    using (var NativeApiHandle = new NativeApiHandle(Environment.MachineName))
                    {
                        // Convert G3 to tiff to multi page tiff
                        int ret = RFApi32.G3ToTiff(new[] {"-T", "-I", fullname, "-O", tempPath, "-L"});

                        RFApi32.G3ToTiffErrorToEx = ret;

                        // Break out into pages
                        if (ret == 0)
                        {
                            uint filenumber = 1;

                            // Page files are ordered by extension to fix the page order. The
                            // sequence is lazy, so listing it again later reads the folder as it
                            // is at that moment.
                            IOrderedEnumerable<string> pageFiles = Directory.GetFiles(tempFolder).OrderBy(Path.GetExtension);

                            foreach (string s in pageFiles)
                            {
                                var sb = new StringBuilder(5);
                                RFApi32.RFaxIntToImageExtVoid(filenumber, sb);
                                // Page n is written to the fax server under the import file name
                                // with the extension the native API gives for n, starting at 1,
                                // which is how GetDocument reads pages back.
                                uint tempret = RFApi32.RFaxFileWrite(NativeApiHandle, RFApi32.LOGDIR.OUTGOING_DIRECTORY, Path.ChangeExtension(importDocument.FileName, sb.ToString()), s);

                                if (tempret != 0)
                                {
                                    // On a failed write, listing the folder again finds only the
                                    // files not yet written and deleted, and those are removed
                                    // before the exception is thrown.
                                    foreach (string file in pageFiles)
                                    {
                                        File.Delete(file);
                                    }
                                    ServiceHelper.ThrowWelleTecException(tempret, "Failed to import image");
                                }

                                // Each page file is deleted as soon as it has been written, so the
                                // folder empties as the loop goes on.
                                File.Delete(s);

                                filenumber++;
                            }
                        }
                        else
                        {
                            ServiceHelper.ThrowWelleTecException((uint) ret, "Failed to convert import image");
                        }
                    }
                }

                // Finish
                database.DocFiles.Add(docFile);
                // The DocFile is saved first so that its generated handle exists before the
                // document refers to it through DocFileDBA.
                database.SaveChanges();

                document.DocFileDBA = docFile.handle;

                database.Documents.Add(document);
                // The document is saved before the history rows, because History.Owner needs its
                // generated handle.
                database.SaveChanges();

                // The history entry takes the import's creation time as both its transaction time
                // and its creation time. The numeric record type is stored as given.
                var h1 = new History
                {
                    Owner = document.handle,
                    TRRecType = 11,
                    TRDateTime = importDocument.CreationTime,
                    CreationDateTime = importDocument.CreationTime
                };

                database.Histories.Add(h1);
                database.SaveChanges();

                // The generic and TRX detail rows share the handle of the parent History row, so
                // each one is added only after that row has been saved.
                var hg = new HistoryGeneric
                {
                    GenType = HistoryTypes.HISTORY_GENERIC_IMPORTED,
                    handle = h1.handle
                };

                database.HistoryGenerics.Add(hg);
                database.SaveChanges();

                // The TRX row fills the side of the call that matches the direction: a received
                // import stores the CSID as RemoteID, and a sent one stores the destination as
                // FaxNumber.
                var ht = new HistoryTRX
                {
                    BoardType = HistoryBoardType.X400,
                    GammaErr = 0,
                    TermStat = 32,
                    ElapsedTime = (int?) document.ElapsedSendTime,
                    GoodPageCount = imageCount,
                    FaxNumber = importDocument.IsReceived ? string.Empty : importDocument.Destination,
                    RemoteID = importDocument.IsReceived ? importDocument.Csid : string.Empty,

                    handle = h1.handle
                };

                database.HistoryTRXes.Add(ht);
                database.SaveChanges();

                return document.handle.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Releases a held document under its owner's user id, not the principal's.
        /// </summary>
        public void Release(GrappleApiPrincipal grappleApiPrincipal, string id)
        {
            int documentHandle = int.Parse(id);

            using (var database = new WelleTecEntities(true))
            {
                Document document = database.Documents.Single(d => d.handle == documentHandle);
                User user = database.Users.Single(u => u.handle == document.OwnerID);
                using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                {
                    // A repeating fax on hold is also kicked so that it sends; every document is
                    // unlocked whether or not this happens.
                    if (((document.Flags & DocumentFlags.FAX_IS_REPEAT_BIT) != 0L) && document.FaxStatus == FAXSTAT.RF_STATUS_HOLD)
                    {
                        RFApi32.ErrorToEx = RFApi32.RFaxKickFax(nativeHandle, (uint) documentHandle, user.UserID);
                    }

                    RFApi32.ErrorToEx = RFApi32.RFaxMarkFax2(nativeHandle, (uint) documentHandle, RFApi32.MARKFAX.UNLOCK, user.UserID);
                }
            }
        }

        /// <summary>
        /// Resolves fileName inside folder and rejects any result outside it. For example, folder
        /// C:\Temp with file ..\a.tif resolves to C:\a.tif; that path does not start with C:\Temp\
        /// and throws ArgumentException. An empty folder is treated as the current directory.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string full = Path.GetFullPath(Path.Combine(baseFull, fileName));
            // The separator is added to the prefix so that a sibling such as C:\TempOther does not
            // pass as lying inside C:\Temp.
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The file name must refer to a file inside the import folder.", "fileName");
            }
            return full;
        }

        /// <summary>
        /// Shared by Route and Forward. It looks up the document and both users and hands the move
        /// to RFaxForwardFax with their UserIDs and the audit comment. Single throws if the
        /// document or either user is missing.
        /// </summary>
        private static void MoveFaxToUser(string id, string auditComment, int userToRouteToHandle, int ownerHandle, bool bRoute)
        {
            int documentHandle = int.Parse(id);

            using (var database = new WelleTecEntities(true))
            {
                Document document = database.Documents.Single(d => d.handle == documentHandle);
                User userTo = database.Users.Single(u => u.handle == userToRouteToHandle);
                User userFrom = database.Users.Single(u => u.handle == ownerHandle);
                using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                {
                    RFApi32.ErrorToEx = RFApi32.RFaxForwardFax(nativeHandle, (uint) document.handle, 0, bRoute, userTo.UserID, auditComment,
                                            userFrom.UserID);
                }
            }
        }

        #region CommonMethodsForDocument

        /// <summary>
        /// Keeps only documents whose OwnerID equals the parsed owner handle.
        /// </summary>
        private static IQueryable<Document> GetForOwnerQuery(string ownerId, IQueryable<Document> query)
        {
            int ownerHandle = int.Parse(ownerId);

            query = query.Where(doc => doc.OwnerID == ownerHandle);

            return query;
        }

        /// <summary>
        /// Keeps a document if the text appears as a substring in any one of the listed columns.
        /// FromName and FromNameCont are searched as one joined string, so a name split across
        /// them, such as Acme Sal plus es, still matches Sales.
        /// </summary>
        private static IQueryable<Document> Find(IQueryable<Document> query, string text)
        {
            return query.Where(
                doc =>
                doc.AltDestination.Contains(text) || doc.BillInfo1.Contains(text) || doc.BillInfo2.Contains(text) || doc.Comment.Contains(text) ||
                doc.Destination.Contains(text) || doc.FCSFile.Contains(text) || doc.FCSText.Contains(text) || doc.FaxDIDNum.Contains(text) ||
                (doc.FromName + doc.FromNameCont).Contains(text) || doc.FromPhoneNum.Contains(text) || doc.GeneralFaxNum.Contains(text) ||
                doc.MsgFromTransport.Contains(text) || doc.OperatorNum.Contains(text) || doc.RemoteID.Contains(text) || doc.SecureCSID.Contains(text) ||
                doc.ToCityState.Contains(text) || doc.ToCompany.Contains(text) || doc.ToContactNum.Contains(text) || doc.ToName.Contains(text) ||
                doc.UniqueID.Contains(text));
        }

        /// <summary>
        /// Sorts on one column, ascending or descending. None, Status and Condition all fall back
        /// to the document handle. An enum value not listed here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static IQueryable<Document> OrderBy(IQueryable<Document> query, GrappleDocumentOrder order)
        {
            switch (order.DocumentOrderBy)
            {
            case GrappleDocumentOrderBy.None:
            case GrappleDocumentOrderBy.Status:
            case GrappleDocumentOrderBy.Condition:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.handle);
                }
                return query.OrderBy(doc => doc.handle);
            case GrappleDocumentOrderBy.From:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.ToName);
                }
                return query.OrderBy(doc => doc.ToName);
            case GrappleDocumentOrderBy.Destination:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.Destination);
                }
                return query.OrderBy(doc => doc.Destination);
            case GrappleDocumentOrderBy.To:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.RemoteID);
                }
                return query.OrderBy(doc => doc.RemoteID);
            case GrappleDocumentOrderBy.Company:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.ToCompany);
                }
                return query.OrderBy(doc => doc.ToCompany);
            case GrappleDocumentOrderBy.CreateTime:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.CreationTime);
                }
                return query.OrderBy(doc => doc.CreationTime);
            case GrappleDocumentOrderBy.TransmitCompleteTime:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.HistChgDateTime);
                }
                return query.OrderBy(doc => doc.HistChgDateTime);
            case GrappleDocumentOrderBy.PageCount:
                if (!order.Ascending)
                {
                    // Page count here includes the cover, the same way ToGrappleDocument computes
                    // PageCount.
                    return query.OrderByDescending(doc => doc.DocFile.NumPages + (doc.HasCover ? 1 : 0));
                }
                return query.OrderBy(doc => doc.DocFile.NumPages + (doc.HasCover ? 1 : 0));
            case GrappleDocumentOrderBy.FolderId:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.FolderIndex);
                }
                return query.OrderBy(doc => doc.FolderIndex);
            case GrappleDocumentOrderBy.BillingCode1:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.BillInfo1);
                }
                return query.OrderBy(doc => doc.BillInfo1);
            case GrappleDocumentOrderBy.BillingCode2:
                if (!order.Ascending)
                {
                    return query.OrderByDescending(doc => doc.BillInfo2);
                }
                return query.OrderBy(doc => doc.BillInfo2);
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Maps a Document row to a GrappleDocument. It reads the related DocFile, User and
        /// Histories rows, so the context that loaded the document must still be open.
        /// </summary>
        private static GrappleDocument ToGrappleDocument(Document doc)
        {
            var gd = new GrappleDocument
            {
                FolderId = doc.IsInTrashFolder ? GrappleDocumentBox.Trash : GrappleDocumentBox.Inbox,
            };

            gd.Id = doc.handle.ToString(CultureInfo.InvariantCulture);
            gd.OwnerId = doc.OwnerID.ToString(CultureInfo.InvariantCulture);
            gd.CreateTime = doc.CreationTime ?? new DateTime();

            // The History time of the most recent transmit attempt
            gd.TransmitCompleteTime = (from h in doc.Histories where h.HistoryTRX != null select h).DefaultIfEmpty(new History()).Max(h => h.TRDateTime);

            // For example, 3 body pages plus a cover give 4; a missing NumPages counts as 0.
            gd.PageCount = (doc.DocFile.NumPages ?? 0) + (doc.HasCover ? 1 : 0);

            // For a received fax both From and To show the remote ID and Destination is empty. For
            // a sent fax they show the sender name, recipient name and dialed destination.
            gd.From = doc.IsReceived ? doc.RemoteID : doc.FromName;
            gd.Destination = doc.IsReceived ? "" : doc.Destination;
            gd.To = doc.IsReceived ? doc.RemoteID : doc.ToName;
            gd.Company = doc.ToCompany;
            gd.IsDeleted = doc.IsDeleted;
            gd.HasCoversheet = doc.HasCover;
            gd.Status = GetDocumentStatus(doc, doc.FaxStatus);
            gd.Direction = doc.IsReceived ? GrappleDocumentDirection.Inbound : GrappleDocumentDirection.Outbound;

            gd.CanCancelSend = false;
            gd.CanDelete = doc.User.CanDeleteFaxes;
            gd.CanForwardExternally = true;
            gd.CanForwardInternally = true;
            // Print, route, save and view permissions all depend only on whether the document has
            // pages.
            gd.CanPrint = doc.HasPages;
            gd.CanResend = !doc.IsReceived;
            // Retry is allowed only for a sent-direction fax that has not been sent yet.
            gd.CanRetry = !doc.IsSent && !doc.IsReceived;
            gd.CanRetryToAltDestination = !doc.IsSent;
            gd.CanRoute = doc.HasPages;
            gd.CanSave = doc.HasPages;
            gd.CanSendNow = false;
            gd.CanUndelete = true;
            gd.CanView = doc.HasPages;
            gd.Condition = GetDocumentCondition(doc);
            gd.Viewed = doc.IsViewed;
            gd.BillingCode1 = doc.BillInfo1;
            gd.BillingCode2 = doc.BillInfo2;
            gd.RootId = doc.DocFile.handle.ToString(CultureInfo.InvariantCulture);

            gd.IsHeldForPreview = doc.FaxStatus == FAXSTAT.RF_STATUS_HELD_FOR_PREVIEW;

            return gd;
        }

        /// <summary>
        /// Maps the status type reported by the Document to a condition; a finished fax becomes
        /// Succeeded or Failed depending on the error flag.
        /// </summary>
        private static GrappleDocumentCondition GetDocumentCondition(Document doc)
        {
            bool isError;
            STATUS_TYPE type;
            doc.GetFaxStatusString(out type, out isError);

            switch (type)
            {
            case STATUS_TYPE.IN_PROGRESS:
                return GrappleDocumentCondition.Processing;
            case STATUS_TYPE.PLANNED:
                return GrappleDocumentCondition.Standby;
            case STATUS_TYPE.STOPPED:
                return GrappleDocumentCondition.Hold;
            case STATUS_TYPE.FINISHED:
                return !isError ? GrappleDocumentCondition.Succeeded : GrappleDocumentCondition.Failed;
            default:
                return GrappleDocumentCondition.None;
            }
        }

        /// <summary>
        /// Maps a fax server status to an API status. The same status can map differently depending
        /// on the document: a hold becomes Repeating when the repeat bit is set, and success
        /// becomes Received or Completed depending on the direction.
        /// </summary>
        private static GrappleDocumentStatus GetDocumentStatus(Document doc, FAXSTAT faxStatus)
        {
            switch (faxStatus)
            {
            case FAXSTAT.RF_FINALDISC_CARR_ERR:
            case FAXSTAT.RF_FINALDISC_CALLER_ERR:
            case FAXSTAT.RF_FINALDISC_NETMAIL_ERR:
            case FAXSTAT.RF_STATUS_HALTED_BY_USER:
                // Report the status the document had before
                return GetDocumentStatus(doc, (FAXSTAT) (ushort) doc.OldStatus.GetValueOrDefault());
            case FAXSTAT.RF_STATUS_NEEDS_FCS:
                return GrappleDocumentStatus.Preparing;
            case FAXSTAT.RF_STATUS_NEEDS_CONVERSION:
                return GrappleDocumentStatus.Queued;
            case FAXSTAT.RF_STATUS_NEEDS_SEND:
                return GrappleDocumentStatus.Waiting;
            case FAXSTAT.RF_STATUS_IN_CONVERSION:
            case FAXSTAT.RF_STATUS_IN_FCS:
                return GrappleDocumentStatus.Converting;
            case FAXSTAT.RF_STATUS_HOLD:
                if ((doc.Flags & DocumentFlags.FAX_IS_REPEAT_BIT) != 0)
                {
                    return GrappleDocumentStatus.Repeating;
                }
                return GrappleDocumentStatus.Waiting;
            case FAXSTAT.RF_STATUS_SENDATTEMPT:
                return GrappleDocumentStatus.Sending;
            case FAXSTAT.RF_STATUS_SUCCESS:
            case FAXSTAT.RF_SOMESENT:
            case FAXSTAT.RF_STATUS_QUERYEND:
                return doc.IsReceived ? GrappleDocumentStatus.Received : GrappleDocumentStatus.Completed;
            case FAXSTAT.RF_STATUS_FAILED:
                // A failed fax reports Completed in both directions.
                return GrappleDocumentStatus.Completed;
            case FAXSTAT.RF_STATUS_WAITINGWINFAX:
                return GrappleDocumentStatus.SendingDisabled;
            case FAXSTAT.RF_STATUS_HELD_FOR_PREVIEW:
            case FAXSTAT.RF_STATUS_HELD_LOCALLY:
                return GrappleDocumentStatus.Held;
            case FAXSTAT.RF_STATUS_PENDING:
            case FAXSTAT.RF_STATUS_CALLFG:
                return GrappleDocumentStatus.Pending;
            default:
                return GrappleDocumentStatus.Unknown;
            }
        }

        /// <summary>
        /// Lists page metadata for a document. The cover and every body page are unpacked into a
        /// temporary folder, and one entry is built per image found there. The folder's image count
        /// is used even when it differs from the database page count.
        /// </summary>
        private IEnumerable<GrappleDocumentPage> GetPagesLocal(string id, double? hdpi, double? vdpi, int? width, int? height, int? skip, int? take)
        {
            var pages = new List<GrappleDocumentPage>();

            int documentHandle = int.Parse(id);

            using (var database = new WelleTecEntities(true))
            {
                // Retrieve fax and page count
                Document document = database.Documents.Single(doc => doc.handle == documentHandle);

                // For example, a cover plus 3 body pages asks LoadTempImages for 4 images starting
                // at index 0.
                int totalPages = (document.HasCover ? 1 : 0) + (document.DocFile.NumPages ?? 0);

                using (var tempFolder = ServiceHelper.LoadTempImages(document, 0, totalPages, false))
                {
                    // NOTE: Get image info first. . . This could return a different page count than the one from the database . . .
                    // as the database has some bugs where it will not update and keep holding an invalid page count after some
                    // communication/port/protocol
                    int vdpiout = 0;
                    int hdpiout = 0;
                    int width2 = 0;
                    int height2 = 0;

                    // Files are taken in extension order, and each new entry's Page is the list's
                    // count before it is added, so pages are numbered 0, 1, 2 and so on in that
                    // order.
                    foreach (string bitmap in Directory.EnumerateFiles(tempFolder).OrderBy(Path.GetExtension))
                    {
                        VicManagedImage.GetTiffInformation(bitmap, ref hdpiout, ref vdpiout, ref width2, ref height2);

                        // The requested size and resolution, with missing values defaulting to 0,
                        // are passed together with the image's actual TIFF values, and the
                        // descriptor that comes back sets the reported size and resolution.
                        ImageDescriptor descriptor = ImageHelper.GetConsistentDescriptor(
                            ImageDescriptor.FromPixelsAndResolution(width.GetValueOrDefault(), height.GetValueOrDefault(), hdpi.GetValueOrDefault(), vdpi.GetValueOrDefault()),
                            ImageDescriptor.FromPixelsAndResolution(width2, height2, hdpiout, vdpiout)
                            );

                        pages.Add(new GrappleDocumentPage {DocumentId = id, Width = descriptor.PixelWidth, Height = descriptor.PixelHeight, HorizontalResolution = (int)descriptor.HorizontalResolution, VerticalResolution = (int)descriptor.VerticalResolution, Page = pages.Count});
                    }
                }

                IEnumerable<GrappleDocumentPage> finalPages = pages;
                if (skip.HasValue)
                {
                    finalPages = finalPages.Skip(skip.Value);
                }
                if (take.HasValue)
                {
                    finalPages = finalPages.Take(take.Value);
                }
                return finalPages.ToList();
            }
        }

        #endregion

        /// <summary>
        /// Renders one page as a black-and-white PNG. The page is loaded into a temp folder,
        /// converted from G3 to TIFF, and formatted to the requested size. The fax is marked read
        /// only after the PNG has been written, so a failure earlier in the method leaves the read
        /// state unchanged.
        /// </summary>
        public byte[] GetImage(string id, int pageIndex, double? hdpi, double? vdpi, int? width, int? height)
        {
            int documentHandle = int.Parse(id);
            using (var database = new WelleTecEntities(true))
            {
                // Retrieve fax and page count
                Document document = database.Documents.Single(doc => doc.handle == documentHandle);

                // Asks for one image starting at pageIndex, which counts the cover as index 0 when
                // there is one, as in GetPagesLocal. Single below throws if the folder holds
                // anything other than exactly one file.
                using (var tempFolder = ServiceHelper.LoadTempImages(document, pageIndex, 1, false))
                {
                    string tempFilePath = Directory.EnumerateFiles(tempFolder).Single();

                    using (var tempOut = FileHelper.GetTempFile())
                    {
                        RFApi32.ErrorToEx = RFApi32.RFaxG3ToTIFF(
                            tempFilePath,
                            1,
                            null,
                            0,
                            tempOut,
                            ProductInfo.ProductNameShort,
                            DateTime.Now.ToString(CultureInfo.InvariantCulture));

                        // The target combines the requested size and resolution, with missing
                        // values as 0, and the descriptor of the first frame of the converted
                        // TIFF.
                        ImageDescriptor descriptor = 
                            ImageHelper.GetConsistentDescriptor(
                                ImageDescriptor.FromPixelsAndResolution(width.GetValueOrDefault(), height.GetValueOrDefault(), hdpi.GetValueOrDefault(), vdpi.GetValueOrDefault()),
                                ImageDescriptor.FromRasterFile(tempOut, 0, 1).Single());

                        var formattingSettings = new FaxFormatterSettings
                        {
                            FileFormat = FaxFileFormat.Png,
                            ColorMode = FaxColorMode.BlackAndWhite,
                            AvailableTargets = new[]
                            {
                                new FaxFormatterTargetSettings
                                {
                                    // Slight cropping is allowed so the page can fit the target,
                                    // but rotating it to fit is not.
                                    Target = descriptor,
                                    CustomAutoFitSettings = new FaxFormatterAutoFitSettings
                                    {
                                        AllowSlightCroppingToFit = true,
                                        AllowRotateToFit = false
                                    }
                                }
                            }
                        };

                        using (var bitmap = new Bitmap(tempOut))
                        {
                            // The formatting plan is built from the bitmap's own descriptor and
                            // the target settings, and RasterConverter then applies that plan to
                            // produce the output image.
                            using (Image formattedBitmap = RasterConverter.Format(bitmap, FaxFormatter.Format(ImageDescriptor.FromRasterImage(bitmap), formattingSettings) ))
                            {
                                using (var stream = new MemoryStream())
                                {
                                    formattedBitmap.Save(stream, ImageFormat.Png);

                                    using (var nativeHandle = new NativeApiHandle(Environment.MachineName))
                                    {
                                        // Marking the fax read uses the document owner's user id.
                                        RFApi32.ErrorToEx = RFApi32.RFaxMarkFax2(nativeHandle, (uint) documentHandle, RFApi32.MARKFAX.READ, document.User.UserID);
                                    }

                                    return stream.ToArray();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
