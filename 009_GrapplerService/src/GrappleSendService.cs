/*
 * Exposes stored NewDoc rows as send jobs: listing with ordering, an owner filter and paging,
 * fetching one, creating and deleting. Create turns a GrappleServerSendJob into a NewDoc with
 * recipient and attachment child rows, saves it, then marks it Ready in a second save. Reads pass
 * each row through ToSendJob, which maps it back and opens its own context to collect document
 * ids. Each operation opens and disposes its own WelleTecEntities context; the only shared state
 * is the server GUID read in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Fax.Storage;
using Grappler;
using static Grappler.GrapplerFaults;
using WelleTec.Api.Common;
using WelleTec.Tools.Configuration;

namespace GrapplerService
{
    public class GrappleSendService : IGrappleSendService
    {
        /// <summary>
        /// Read once per service instance and stamped on every NewDoc that Create builds.
        /// </summary>
        private readonly Guid serverGuid;

        public GrappleSendService()
        {
            serverGuid = ProductInfo.GetServerGuid(null);
        }

        public GrappleResultSet<GrappleServerSendJob> Get(string forOwnerId, GrappleSendJobOrder order, int? skip, int? take)
        {
            using (var dbContext = new WelleTecEntities(true))
            {
                IQueryable<NewDoc> result = dbContext.NewDocs;
                // Ordering comes before the owner filter and paging, so that Skip and Take below
                // work on a sorted sequence.
                result = OrderBy(result, order);

                if (!string.IsNullOrEmpty(forOwnerId))
                {
                    int ownerHandle;
                    if (!int.TryParse(forOwnerId, out ownerHandle))
                    {
                        // A non-numeric owner id does not fail; it filters on handle 0 instead.
                        ownerHandle = 0;
                    }
                    result = result.Where(n => n.UserHandle == ownerHandle);
                }

                // The unpaged query is kept in result so that TotalCount counts every match, not
                // just the page returned.
                IQueryable<NewDoc> result2 = result;
                if (skip.HasValue)
                {
                    result2 = result2.Skip(skip.Value);
                }
                if (take.HasValue)
                {
                    result2 = result2.Take(take.Value);
                }

                // The rows are materialized before ToSendJob runs, so the mapping happens in
                // memory. For example, skip 20 and take 10 against 45 matching rows returns up to
                // 10 items with TotalCount 45.
                var jobs = result2.ToList().Select(ToSendJob).ToList();
                return new GrappleResultSet<GrappleServerSendJob>
                {
                    Items = jobs,
                    TotalCount = result.Count()
                };
            }
        }

        public GrappleServerSendJob GetSingle(int handle)
        {
            using (var dbContext = new WelleTecEntities(true))
            {
                // SingleOrDefault yields null when no row has this handle, and that case becomes
                // an ItemNotFoundFault.
                NewDoc newDoc = dbContext.NewDocs.SingleOrDefault(n => n.handle == handle);
                if (newDoc == null)
                {
                    throw new FaultException<ItemNotFoundFault>(new ItemNotFoundFault(new ItemNotFoundException()), "Object not found");
                }
                return ToSendJob(newDoc);
            }
        }

        public string Create(GrappleServerSendJob job)
        {
            // A missing resolution counts as Standard, so only an explicit Fine sets the fine
            // flags for both cover and body.
            bool useFine = (job.Job.Resolution ?? GrappleFaxResolution.Standard) == GrappleFaxResolution.Fine;

            using (var dbContext = new WelleTecEntities(true))
            {

                // A non-numeric UserId makes int.Parse throw. A blank UserId falls back to the
                // user named "Default", and Single throws unless exactly one such user exists.
                var userHandle = !string.IsNullOrWhiteSpace(job.Job.UserId) ? int.Parse(job.Job.UserId) :
                    dbContext.Users.Single(user => user.UserID == "Default").handle;

                User foundUser = dbContext.Users.Single(u => u.handle == userHandle);

                // When the user has no model name, the file name of the first cover sheet is used;
                // First throws if there are no cover sheets.
                var FCSModelName = string.IsNullOrEmpty(foundUser.FCSModelName) ?
                    dbContext.CoverSheets.First().FileName : foundUser.FCSModelName;

                var newDoc = new NewDoc
                    {
                        CoverTemplate = (string.IsNullOrEmpty(job.Job.CoversheetId) && ((foundUser.UserFlags & 0x0000000000000800L) != 0)) ? FCSModelName : "",
                        FineCover = useFine,
                        FineBody = useFine,
                        UserHandle = userHandle,
                        Notes = job.Job.Tags.Where(tag => tag.Key == "Notes").Select(tag => tag.Value).SingleOrDefault(),
                        FromOperatorNum = job.Job.Tags.Where(tag => tag.Key == "FromVoiceNumber").Select(tag => tag.Value).SingleOrDefault(),
                        FromGeneralFaxNum = job.Job.Tags.Where(tag => tag.Key == "FromFaxNumber").Select(tag => tag.Value).SingleOrDefault(),
                        CreationTime = DateTime.UtcNow,
                        HoldForPreview = job.Job.HoldForPreview,
                        ServerGUID = serverGuid
                    };

                // Each recipient row copies the same sender and billing tags, and is marked as
                // having a cover sheet exactly when CoverTemplate is non-empty.
                foreach (var recipient in job.Job.Recipients)
                {
                    NewDocRecipient docRecipient = new NewDocRecipient
                    {
                        ToName = recipient.Name,
                        ToDestination = recipient.FaxNumber,
                        ToContactNum = recipient.PhoneNumber,
                        ToCompany = recipient.Company,
                        FromName = job.Job.Tags.Where(tag => tag.Key == "FromName").Select(tag => tag.Value).SingleOrDefault(),
                        FromPhoneNum = job.Job.Tags.Where(tag => tag.Key == "FromVoiceNumber").Select(tag => tag.Value).SingleOrDefault(),
                        BillInfo1 = job.Job.Tags.Where(tag => tag.Key == "BillingCode1").Select(tag => tag.Value).SingleOrDefault(),
                        BillInfo2 = job.Job.Tags.Where(tag => tag.Key == "BillingCode2").Select(tag => tag.Value).SingleOrDefault(),
                        DelaySendUntil = job.Job.DelaySendTime,
			            CoverSheet = !string.IsNullOrEmpty(newDoc.CoverTemplate),
                        Type = "Fax"
                    };
                    newDoc.NewDocRecipients.Add(docRecipient);
                }

                foreach (var attachment in job.Attachments)
                {
                    NewDocAttachment docAttachment = new NewDocAttachment();

                    // Attachments whose content type starts with ".301" are treated as library
                    // documents: their Id is parsed as a LibraryDocument handle.
                    if (attachment.ContentType.StartsWith(".301"))
                    {
                        var libDocHandle = int.Parse(attachment.Id);
                        LibraryDocument libDoc = dbContext.LibraryDocuments.SingleOrDefault(l => l.handle == libDocHandle);

                        if (libDoc != null)
                        {
                            docAttachment.NativeFileName = libDoc.ObjectID;
                            docAttachment.FileName = attachment.Id;
                            docAttachment.Usage = "Web";
                            docAttachment.Lib = true;

                        }
                    }
                    else
                    {
                        // Any other attachment is recorded by its name and id in the Druff logical
                        // folder, with DeleteSource set.
                        docAttachment.NativeFileName = attachment.Name;
                        docAttachment.FileName = attachment.Id;
                        docAttachment.DeleteSource = true;
                        docAttachment.Dir = ProductInfo.LogicalFolder.Druff.ToString();
                    }
                    newDoc.NewDocAttachments.Add(docAttachment);
                }

                // Each included id must match exactly one Document, or Single throws.
                foreach (string documentId in job.Job.IncludedDocumentIds)
                {
                    var handle = int.Parse(documentId);
                    Document document = dbContext.Documents.Single(d => d.handle == handle);

                    if (document.DocFileDBA != null)
                    {
                        // One attachment is added per page, from 1 to NumPages, and a null page
                        // count adds none. For example, NumPages 3 gives three rows that share the
                        // body file name and differ only in the extension produced for each page
                        // number.
                        for (uint docPage = 1; docPage <= (document.DocFile.NumPages ?? 0); docPage++)
                        {
                            var resultImageExt = new StringBuilder(50);
                            RFApi32.RFaxIntToImageExtVoid(docPage, resultImageExt);

                            var docImage = new NewDocAttachment
                                {
                                    NativeFileName = document.DocFile.BodyFilename,
                                    FileName = Path.ChangeExtension(document.DocFile.BodyFilename, resultImageExt.ToString()),
                                    Dir = ProductInfo.LogicalFolder.COLL.ToString()
                                };
                            newDoc.NewDocAttachments.Add(docImage);
                        }
                    }
                    
                }

                // The first save writes the document and its children; the code then looks the row
                // up by newDoc.handle, which it relies on being filled in by that save.
                newDoc = dbContext.NewDocs.Add(newDoc);
                try
                {
                    dbContext.SaveChanges();
                    // Ready is set only in the second save, after the document and all its child
                    // rows have been stored.
                    dbContext.NewDocs.Single(doc => doc.handle == newDoc.handle).Ready = true;
                    dbContext.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    // Update and validation errors from either save are rethrown as translated
                    // service faults.
                    throw ServiceHelper.TranslateSqlException(ex, "Id");
                }
                catch (DbEntityValidationException ex)
                {
                    throw ServiceHelper.TranslateSqlException(ex);
                }

                return newDoc.handle.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A model name containing "^" is matched against the cover sheet handle, taken from the
        /// seven characters after the first; any other name is matched against the file name.
        /// </summary>
        private static bool FindCoverSheet(CoverSheet fcs, string fcsModelName )
        {
            if (fcsModelName.Contains("^"))
            {
                int fcsHandle = Fax.WebApi.Connector.Conversion.ToInt(fcsModelName.Substring(1, 7));

                return fcs.handle == fcsHandle;
            }
            else
            {
                return fcs.FileName == fcsModelName;
            }
        }

        public bool Delete(string id)
        {
            // A non-numeric id throws here, before any database work; an unknown numeric id
            // returns false.
            var handle = int.Parse(id);
            using (var dbContext = new WelleTecEntities(true))
            {
                NewDoc found = dbContext.NewDocs.SingleOrDefault(newDoc => newDoc.handle == handle);
                if (found == null)
                {
                    return false;
                }

                dbContext.NewDocs.Remove(found);
                dbContext.SaveChanges();
                return true;
            }
        }

        private static GrappleServerSendJob ToSendJob(NewDoc newDoc)
        {
            // Status is always Queued, whatever the row holds; the row's Status string feeds
            // Condition instead, and a null CreationTime becomes default(DateTime).
            var job = new GrappleSendJob
                {
                    Id = newDoc.handle.ToString(CultureInfo.InvariantCulture),
                    UserId = newDoc.UserHandle.ToString(CultureInfo.InvariantCulture),
                    Status = GrappleDocumentStatus.Queued,
					Condition = ToGrapplerCondition(newDoc.Status),
					CreateTime = newDoc.CreationTime ?? default(DateTime)
                };

			// KLUDGE: NewDoc.NewDocDetails was not reliably populated when pages were added via API.
			using (var ctx = new WelleTecEntities(true))
			{
				// AsEnumerable moves the string conversion into memory, after the query has
				// fetched the DocFile handles whose JobID matches this document.
				job.IncludedDocumentIds = ctx.DocFiles.Where(d => d.JobID == newDoc.handle).Select(d => d.handle).AsEnumerable().Select(d => d.ToString(CultureInfo.InvariantCulture)).ToList();
				job.DocumentCount = job.IncludedDocumentIds.Count;
			}

			return new GrappleServerSendJob { Job = job };
        }

        private static GrappleDocumentCondition ToGrapplerCondition(string status)
        {
            GrappleDocumentCondition condition;
            // Enum.TryParse accepts a member name or a number and fails on null or an unknown
            // value, and any failure maps to None.
            if (Enum.TryParse(status, out condition))
            {
                return condition;
            }
            return GrappleDocumentCondition.None;
        }

        private static IQueryable<NewDoc> OrderBy(IQueryable<NewDoc> query, GrappleSendJobOrder order)
        {
            switch (order.GrappleSendJobOrderBy)
            {
                case GrappleSendJobOrderBy.None:
                    // The None choice still orders, by handle, so that paging gets a stable order.
                    return order.Ascending ?
                        query.OrderBy(newDoc => newDoc.handle) :
                        query.OrderByDescending(newDoc => newDoc.handle);
                case GrappleSendJobOrderBy.CreationTime:
                    return order.Ascending ?
                        query.OrderBy(newDoc => newDoc.CreationTime) :
                        query.OrderByDescending(newDoc => newDoc.CreationTime);
                default:
                    // Any other ordering value is rejected.
                    throw new ArgumentOutOfRangeException("order");
            }
        }
    }
}
