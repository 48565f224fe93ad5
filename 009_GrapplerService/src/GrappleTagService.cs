/*
 * Serves document tags to Grapple. Reads combine twelve tags built from a document's own columns
 * with the DocumentTag rows stored for that document, while Create and Save write DocumentTag
 * rows. Get answers only for TagType.Document and returns an empty list for any other type. Stored
 * rows are converted through ToGrappleTag, which is the only place an Id is set, so the built-in
 * tags carry no Id. Each method opens and disposes its own context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Grappler;
using WelleTec.Tools.Configuration;

namespace GrapplerService
{
    public class GrappleTagService : IGrappleTagService
    {
        /// <summary>
        /// A null relatedType also fails the comparison with TagType.Document, so it too returns an
        /// empty list.
        /// </summary>
        public List<GrappleTag> Get(TagType? relatedType, string relatedId)
        {
            // if grapple sends a tag get for anything except a document, return an empty tag list
            if (relatedType != TagType.Document)
                return new List<GrappleTag>();

            // they want document tags, give them document tags
            return GetGrappleSpecificTags(relatedId);
        }

        public GrappleTag GetSingle(string id)
        {
            using (var db = new WelleTecEntities(true))
            {
                // int.Parse throws on a non-numeric id, and Single throws when no tag, or more
                // than one tag, has that ID.
                var tagHandle = int.Parse(id);
                return ToGrappleTag(db.DocumentTags.Single(d => d.ID == tagHandle));
            }
        }

        #region SPECIAL: GRAPPLE-SPECIFIC DATA

        /// <summary>
        /// relatedId must parse as an int document handle, or int.Parse throws before the database
        /// is opened.
        /// </summary>
        private static List<GrappleTag> GetGrappleSpecificTags(string relatedId)
        {
            // neeeed a document for stock fields
            var documentHandle = int.Parse(relatedId);
            using (var db = new WelleTecEntities(true))
            {
                // SingleOrDefault gives null for an unknown handle, so a missing document yields
                // an empty list instead of an exception.
                var document = db.Documents.SingleOrDefault(doc => doc.handle == documentHandle);
                if (document == null)
                    return new List<GrappleTag>();

                // files sent to grapple need mandatory tags filled in
                var list = new List<GrappleTag>
                {
                    // billing codes from document fields
                    new GrappleTag
                    {
                        // Several values depend on IsReceived. For a received document, FromName
                        // takes RemoteID, DtmfDigits takes FaxDIDNum, and FromCompany,
                        // FromVoiceNumber, FromFaxNumber and OutboundDialed become empty strings.
                        // For a sent document the reverse holds. Notes falls back to an empty
                        // string when there is no Note. document.User is read while db is still
                        // open.
                        Name = "BillingCode1",
                        Value = document.BillInfo1,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    new GrappleTag
                    {
                        Name = "BillingCode2",
                        Value = document.BillInfo2,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },
                
                    // notes go into the Notes tag
                    new GrappleTag
                    {
                        Name = "Notes",
                        Value = document.Note == null ? "" : document.Note.Text,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // outbound sends from name
                    new GrappleTag
                    {
                        Name = "FromName",
                        Value = document.IsReceived ? document.RemoteID : document.FromName,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // outbound sends from company
                    new GrappleTag
                    {
                        Name = "FromCompany",
                        Value = document.IsReceived ? "" : document.User.STToCompany,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // outbound sends from voice Number
                    new GrappleTag
                    {
                        Name = "FromVoiceNumber",
                        Value = document.IsReceived ? "" : document.User.STFromPhone,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // outbound sends from fax Number
                    new GrappleTag
                    {
                        Name = "FromFaxNumber",
                        Value = document.IsReceived ? "" : document.FromName,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // outbound destination details
                    new GrappleTag
                    {
                        Name = "ToCompany",
                        Value = "",
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    new GrappleTag
                    {
                        Name = "ToVoiceNumber",
                        Value = document.OperatorNum,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    new GrappleTag
                    {
                        Name = "ToName",
                        Value = "ToName",
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                	// outbound dialed number
                    new GrappleTag
                    {
                        Name = "OutboundDialed",
                        Value = document.IsReceived ? "" : document.Destination,
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },

                    // inbound routing
                    new GrappleTag
                    {
                        Name = "DtmfDigits",
                        Value = document.IsReceived ? document.FaxDIDNum : "",
                        RelatedType = TagType.Document,
                        RelatedId = relatedId
                    },
                };


                // add tags from the DB too
                var tags = db.DocumentTags
                                .Where(t => t.DocumentID == document.handle)
                                .ToList();

                // Stored tags are appended after the twelve built ones, so a stored tag with the
                // same Name as a built tag appears twice in the result.
                list.AddRange(tags.Select(ToGrappleTag));
                return list;
            }
        }

        

        #endregion

        #region TO GALAGA CONVERSION

        /// <summary>
        /// Formats ID and DocumentID with the invariant culture, so the strings are plain digits
        /// whatever the server's culture, which lets them parse back with int.Parse.
        /// </summary>
        private static GrappleTag ToGrappleTag(DocumentTag newTag)
        {
            return new GrappleTag
            {
                Name = newTag.Name,
                RelatedId = newTag.DocumentID.ToString(CultureInfo.InvariantCulture),
                RelatedType = TagType.Document,
                Value = newTag.Value,
                Id = newTag.ID.ToString(CultureInfo.InvariantCulture)
            };
        }

        #endregion

        public GrappleTag Create(GrappleTag tag)
        {
            // RelatedId must parse as an int document handle. The incoming Id and RelatedType are
            // not used, and the new row is always tied to a document.
            var handle = int.Parse(tag.RelatedId);

            using (var db = new WelleTecEntities(true))
            {
                // create a tag with the supplied name & value
                var newTag = new DocumentTag
                {
                    ServerGUID = ProductInfo.GetServerGuid(null),
                    DocumentID = handle,
                    Name = tag.Name,
                    Value = tag.Value
                };

                // SaveChanges runs before ToGrappleTag so the returned tag reflects the saved row,
                // including any key the store assigns.
                newTag = db.DocumentTags.Add(newTag);

                db.SaveChanges();

                return ToGrappleTag(newTag);
            }
        }

        public GrappleTag Save(GrappleTag tag)
        {

            using (var db = new WelleTecEntities(true))
            {
                var taghandle = int.Parse(tag.Id);

                // First throws when no tag has this ID, before any field is changed.
                var dbTag = db.DocumentTags.First(d => d.ID == taghandle);
                db.DocumentTags.Attach(dbTag);

                // Only Name and Value come from the request, and the row's DocumentID and
                // ServerGUID stay as stored.
                dbTag.Name = tag.Name;
                dbTag.Value = tag.Value;

                // try to save the changes
                try
                {
                    // A DbUpdateException from the save is passed to
                    // ServiceHelper.TranslateSqlException with "Id" as the field name, and
                    // whatever that returns is thrown in its place.
                    db.SaveChanges();
                    return ToGrappleTag(dbTag);
                }
                catch (DbUpdateException ex)
                {
                    // Grapple needs to identify proper error codes
                    throw ServiceHelper.TranslateSqlException(ex, "Id");
                }

            }
        }
    }
}
