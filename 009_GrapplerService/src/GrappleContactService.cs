/*
 * Serves contact records from the WelleTecEntities store as GrappleContact objects, lets callers
 * create, update and delete them, and manages group membership rows in DistributionLists. Get
 * builds one IQueryable by chaining text search, ordering, owner and flag filters and paging, and
 * the database only runs it at the final ToList and Count. GetSingle and Save widen access through
 * GetOtherUsersContacts, which returns the handles of users whose ID and password the owner has
 * stored. Contact.Flags is a bit field where value 1 marks a group and 2 marks a shared contact.
 * Each public method opens its own context, so nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Fax.Storage;
using Grappler;
using System.Globalization;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;

namespace GrapplerService
{
    public class GrappleContactService : IGrappleContactService
    {
        /// <summary>
        /// Bit in Contact.Flags that marks a group; it is tested with (Flags &amp; GroupFlag) &gt;
        /// 0, so other bits do not affect the check.
        /// </summary>
        private const long GroupFlag = 1L;
        /// <summary>
        /// Bit in Contact.Flags that marks a shared contact; Save keeps this bit when it rewrites
        /// Flags, and Create never sets it.
        /// </summary>
        private const long SharedFlag = 2L;

        #region Get

        /// <summary>
        /// Get contacts for the specified owner
        /// </summary>
        /// <param name="forOwnerId">null for all fax client matching contacts</param>
        /// <param name="isShared">if set, works as a filter</param>
        /// <param name="isGroup">if set, works as a filter</param>
        public GrappleResultSet<GrappleContact> Get(string forOwnerId, bool? isShared, bool? isGroup, int? skip, int? take, GrappleContactOrder order, string find)
        {
            // A null filter counts as false, so only an explicit true narrows the results; false
            // and null both mean no group or shared filter.
            bool groupsOnly = (isGroup ?? false) == true;
            bool sharedOnly = (isShared ?? false) == true;

            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                IQueryable<Contact> contacts = context.Contacts;
                if (!String.IsNullOrWhiteSpace(find))
                {
                    contacts = Find(contacts, find);
                }
                // OrderBy throws for an unknown sort field before any query runs, and the ordering
                // it adds is what LINQ to Entities needs before Skip can be applied.
                contacts = OrderBy(contacts, order);

                int ownerHandle;
                // A null, empty or non-numeric owner id becomes handle 0; in the default branch
                // below, 0 lets contacts of every owner pass, so forOwnerId null returns all
                // contacts.
                if (!Int32.TryParse(forOwnerId, out ownerHandle))
                {
                    ownerHandle = 0;
                }

                if (sharedOnly)
                {
                    // Returns shared-flagged contacts owned by someone other than the caller, so
                    // the caller's own shared contacts are left out.
                    contacts = contacts.Where(contact => (contact.Flags & SharedFlag) > 0 && contact.OwnerHandle != ownerHandle);
                }
                else
                {
                    // The list is captured by the query lambdas, and List.Contains is translated
                    // to an SQL IN list over these handles.
                    List<int> otherUsersContacts = GetOtherUsersContacts(ownerHandle);

                    if (groupsOnly)
                    {
                        // Both Where calls apply, so a contact must pass both; the net result is
                        // only group-flagged contacts whose OwnerHandle equals ownerHandle
                        // exactly.
                        contacts =
                            contacts.Where(
                                contact =>
                                    contact.OwnerHandle == ownerHandle || ownerHandle == 0 || otherUsersContacts.Contains(contact.OwnerHandle));
                        contacts =
                            contacts.Where(
                                contact =>
                                    (contact.Flags & GroupFlag) > 0 &&
                                    contact.OwnerHandle == ownerHandle);
                    }
                    else
                    {
                        // && binds tighter than ||, so a contact passes if any one of the
                        // alternatives holds. E.g. owner 5: a contact owned by 7 with Flags 2
                        // passes through the shared clause, while one with Flags 1 passes only if
                        // 7 is in otherUsersContacts.
                        contacts =
                            contacts.Where(
                                contact =>
                                contact.OwnerHandle == ownerHandle || ownerHandle == 0 || otherUsersContacts.Contains(contact.OwnerHandle)
                                || (contact.Flags & SharedFlag) > 0 && contact.OwnerHandle != ownerHandle
                                || (contact.Flags & GroupFlag) > 0 && contact.OwnerHandle == ownerHandle);
                    }
                }

                // contacts keeps the unpaged query so TotalCount counts every match, while only
                // finalResultSet gets Skip and Take.
                IQueryable<Contact> finalResultSet = contacts;

                if (skip != null)
                {
                    finalResultSet = finalResultSet.Skip(skip.Value);
                }

                if (take != null)
                {
                    finalResultSet = finalResultSet.Take(take.Value);
                }

                // The paged query runs at the first ToList and the mapping happens in memory
                // afterwards; Count sends a second query over the unpaged filter. E.g. 45 matches
                // with skip 40 and take 10 give 5 Items and TotalCount 45.
                return new GrappleResultSet<GrappleContact>
                {
                    Items = finalResultSet.ToList().Select(ToGrappleContact).ToList(),
                    TotalCount = contacts.Count()
                };
            }
        }

        /// <summary>
        /// Loads the owner, then collects the handles of users whose UserID and Password equal one
        /// of the owner's four OtherPBID/OtherPBPass pairs. It returns an empty list when no user
        /// has the handle, as for handle 0, and it uses its own context separate from the caller's.
        /// </summary>
        private List<int> GetOtherUsersContacts(int ownerHandle)
        {
            using (WelleTecEntities dbContext = new WelleTecEntities(true))
            {
                User owner = dbContext.Users.SingleOrDefault(u => u.handle == ownerHandle);
                if (owner == null)
                {
                    return new List<int>();
                }

                // A slot matches only when both the id and the password equal a user's; the
                // owner's stored values enter the query as constants.
                List<int> otherUsersContacts = dbContext.Users.Where(u =>
                    ((u.UserID == owner.OtherPBID_0) && (u.Password == owner.OtherPBPass_0)) ||
                    ((u.UserID == owner.OtherPBID_1) && (u.Password == owner.OtherPBPass_1)) ||
                    ((u.UserID == owner.OtherPBID_2) && (u.Password == owner.OtherPBPass_2)) ||
                    ((u.UserID == owner.OtherPBID_3) && (u.Password == owner.OtherPBPass_3))).Select(u => u.handle).ToList();

                return otherUsersContacts;
            }
        }

        /// <summary>
        /// Returns the contact when forUserId owns it, otherwise one that is shared or owned by a
        /// linked user. Int32.Parse throws on a non-numeric forUserId, whereas Get maps that case
        /// to 0.
        /// </summary>
        public GrappleContact GetSingle(int handle, string forUserId)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                int forUserHandle = Int32.Parse(forUserId);
                // SingleOrDefault also throws if more than one row matches.
                Contact contact = context.Contacts.SingleOrDefault(c => c.handle == handle && c.OwnerHandle == forUserHandle);
                if (contact == null)
                {
                    List<int> otherUsersContacts = GetOtherUsersContacts(forUserHandle);
                    contact = context.Contacts.SingleOrDefault(c => c.handle == handle && ((c.Flags & SharedFlag) > 0 || otherUsersContacts.Contains(c.OwnerHandle)));
                    if (contact == null)
                    {
                        // The WCF client receives this as a typed ItemNotFoundFault with the
                        // reason text "Object not found".
                        throw new FaultException<GrapplerFaults.ItemNotFoundFault>(
                            new GrapplerFaults.ItemNotFoundFault(new ItemNotFoundException()),
                            "Object not found");
                    }
                }

                return ToGrappleContact(contact);
            }
        }

        /// <summary>
        /// Group contacts show their ID as the name. The method reads the contact.User navigation
        /// property, so Get and GetSingle call it while their context is still open.
        /// </summary>
        private static GrappleContact ToGrappleContact(Contact contact)
        {
            GrappleContact grappleContact = new GrappleContact();
            grappleContact.Id = contact.ID;
            grappleContact.Company = contact.Company;
            grappleContact.Name = (contact.Flags & GroupFlag) > 0 ? contact.ID : contact.Name;
            grappleContact.FaxNumber = contact.PrimaryFax;
            grappleContact.UserId = contact.User.handle.ToString(CultureInfo.InvariantCulture);
            grappleContact.PhoneNumber = contact.PrimaryVoice;
            grappleContact.IsGroup = (contact.Flags & GroupFlag) > 0;
            grappleContact.IsShared = (contact.Flags & SharedFlag) > 0;
            // CanModify is set to true for every contact, whatever its owner or shared flag.
            grappleContact.CanModify = true;
            // The two billing fields are exposed as tags with fixed names rather than as
            // properties.
            grappleContact.Tags = new List<GrappleTag>()
                {
                    new GrappleTag() { Name = "BillingInfo1", Value = contact.BillInfo1 },
                    new GrappleTag() { Name = "BillingInfo2", Value = contact.BillInfo2 },
                };
            return grappleContact;
        }

        /// <summary>
        /// A contact matches when any listed column contains the text; LINQ to Entities turns
        /// Contains into SQL LIKE, so case handling follows the database collation, and NULL
        /// columns never match.
        /// </summary>
        private static IQueryable<Contact> Find(IQueryable<Contact> query, string text)
        {
            return query.Where(contact =>
                    contact.Address1.Contains(text) ||
                    contact.Address2.Contains(text) ||
                    contact.Address3.Contains(text) ||
                    contact.BillInfo1.Contains(text) ||
                    contact.BillInfo2.Contains(text) ||
                    contact.City.Contains(text) ||
                    contact.Company.Contains(text) ||
                    contact.EmailAddress.Contains(text) ||
                    contact.MobilePhone.Contains(text) ||
                    contact.Name.Contains(text) ||
                    contact.Notes.Contains(text) ||
                    contact.PrimaryFax.Contains(text) ||
                    contact.PrimaryVoice.Contains(text) ||
                    contact.SecondaryFax.Contains(text) ||
                    contact.SecondaryVoice.Contains(text) ||
                    contact.SecureCSID.Contains(text) ||
                    contact.Zip.Contains(text));
        }

        /// <summary>
        /// Ascending picks the direction for each field; None sorts by handle so that paging still
        /// has a defined order.
        /// </summary>
        private static IQueryable<Contact> OrderBy(IQueryable<Contact> query, GrappleContactOrder order)
        {
            switch (order.GrappleContactOrderBy)
            {
                case GrappleContactOrderBy.None:
                    return order.Ascending ? query.OrderBy(contact => contact.handle) : query.OrderByDescending(contact => contact.handle);
                case GrappleContactOrderBy.Name:
                    return order.Ascending ? query.OrderBy(contact => contact.Name) : query.OrderByDescending(contact => contact.Name);
                case GrappleContactOrderBy.Company:
                    return order.Ascending ? query.OrderBy(contact => contact.Company) : query.OrderByDescending(contact => contact.Company);
                case GrappleContactOrderBy.FaxNumber:
                    return order.Ascending ? query.OrderBy(contact => contact.PrimaryFax) : query.OrderByDescending(contact => contact.PrimaryFax);
                case GrappleContactOrderBy.PhoneNumber:
                    return order.Ascending ? query.OrderBy(contact => contact.PrimaryVoice) : query.OrderByDescending(contact => contact.PrimaryVoice);
                case GrappleContactOrderBy.NameAndCompany:
                    // The sort key is one concatenated string rather than two keys, so a short
                    // name followed by its company can sort among longer names.
                    return order.Ascending ? query.OrderBy(contact => contact.Name + contact.Company) : query.OrderByDescending(contact => contact.Name + contact.Company);
                default:
                    throw new ArgumentOutOfRangeException("order");
            }
        }

        #endregion //  Get

        #region Create / Save / Delete

        /// <summary>
        /// Create a new contact
        /// </summary>
        public string Create(GrappleContact contact, string userId)
        {
            // The ID is the first 18 characters of Name, or of Name+Company when Company is
            // non-null, with spaces replaced by '_'. E.g. Name "John Smith" and Company "Acme
            // Corporation" give "John SmithAcme Cor", stored as "John_SmithAcme_Cor".
            string id;
            if (contact.Company == null)
            {
                id = contact.Name.Substring(0, Math.Min(contact.Name.Length, 18));
            }
            else
            {
                string combined = contact.Name + contact.Company;
                id = combined.Substring(0, Math.Min(combined.Length, 18));
            }
            // OwnerHandle comes from contact.UserId, not from the caller's userId; Convert.ToInt32
            // returns 0 for a null string.
            Contact contactToSave = new Contact()
            {
                ID = id.Replace(' ', '_'),
                OwnerHandle = Convert.ToInt32(contact.UserId),
                Name = contact.Name,
                PrimaryVoice = contact.PhoneNumber,
                PrimaryFax = contact.FaxNumber,
                Company = contact.Company,
                Flags = contact.IsGroup ? GroupFlag : 0
            };

            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                try
                {
                    int uhandle = Int32.Parse(userId);
                    // Single throws when no user has the handle, and that exception is not caught
                    // below. A denied permission is raised as DbUpdateException so that the same
                    // catch block handles it.
                    User user = context.Users.Single(u => u.handle == uhandle);
                    if (user == null || !user.CanCreateEditPhonebook)
                    {
                        throw new DbUpdateException("You do not have permission to create or edit contacts.");
                    }

                    context.Contacts.Add(contactToSave);
                    context.SaveChanges();
                }
                catch (DbUpdateException updateException)
                {
                    // Save errors and the permission denial both go to
                    // ServiceHelper.TranslateSqlException with "Name", and its result is thrown.
                    throw ServiceHelper.TranslateSqlException(updateException, "Name");
                }
                // The new row's handle is read after SaveChanges, written back onto the caller's
                // contact, and returned.
                contact.Id = contactToSave.handle.ToString(CultureInfo.InvariantCulture);
                return contact.Id;
            }
        }

        /// <summary>
        /// Save an existing contact
        /// </summary>
        public void Save(GrappleContact contact, string userId)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                try
                {
                    int uhandle = Int32.Parse(userId);
                    User user = context.Users.Single(u => u.handle == uhandle);
                    if (user == null || !user.CanCreateEditPhonebook)
                    {
                        throw new DbUpdateException("You do not have permission to create or edit contacts.");
                    }

                    // Int32.Parse throws FormatException here, which is outside the
                    // DbUpdateException catch.
                    int handle = Int32.Parse(contact.Id);
                    // The caller may edit contacts owned by themselves or by a linked user, and
                    // may move a contact only to one of those owners. E.g. user 5 linked to 7 can
                    // reassign a contact owned by 7 to 5, but not to 9.
                    List<int> allowedOwners = GetOtherUsersContacts(uhandle);
                    allowedOwners.Add(uhandle);
                    int newOwnerHandle = Convert.ToInt32(contact.UserId);
                    if (!allowedOwners.Contains(newOwnerHandle))
                    {
                        throw new DbUpdateException("You do not have permission to create or edit contacts.");
                    }
                    // First throws when no contact with this handle belongs to an allowed owner.
                    Contact contactToUpdate = context.Contacts.First(c => c.handle == handle && allowedOwners.Contains(c.OwnerHandle));

                    // Here ID becomes the full Name, unlike the truncated, underscored form that
                    // Create builds.
                    contactToUpdate.ID = contact.Name;
                    contactToUpdate.OwnerHandle = newOwnerHandle;
                    contactToUpdate.Name = contact.Name;
                    contactToUpdate.PrimaryVoice = contact.PhoneNumber;
                    contactToUpdate.PrimaryFax = contact.FaxNumber;
                    contactToUpdate.Company = contact.Company;
                    // Keeps the stored shared bit, treating null Flags as 0, takes the group bit
                    // from the request, and clears all other bits. E.g. stored 3 with IsGroup
                    // false gives (3 & 2) | 0 = 2.
                    contactToUpdate.Flags = ((contactToUpdate.Flags ?? 0) & SharedFlag) | (contact.IsGroup ? GroupFlag : 0);

                    context.SaveChanges();
                }
                catch (DbUpdateException updateException)
                {
                    throw ServiceHelper.TranslateSqlException(updateException, "Name");
                }
            }
        }

        /// <summary>
        /// Deletes the contact with the specified id and returns true.
        /// Returns true if no contact was found with the specified id.
        /// Throws an exception if the contact cannot be deleted.
        /// </summary>
        public bool Delete(string id, string userId)
        {
            // Both ids must be numeric; Parse throws before any database work.
            int handle = Int32.Parse(id);
            int uhandle = Int32.Parse(userId);
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                User user = context.Users.Single(u => u.handle == uhandle);
                if (user == null || !user.CanCreateEditPhonebook)
                {
                    throw new DbUpdateException("You do not have permission to delete contacts.");
                }

                // The lookup is by handle alone, with no owner condition.
                Contact contactToRemove = context.Contacts.SingleOrDefault(c => c.handle == handle);
                if (contactToRemove == null)
                {
                    return true;
                }

                // The entity was loaded by this context, so it is already tracked; Remove marks it
                // deleted, and SaveChanges issues the delete.
                context.Contacts.Attach(contactToRemove);
                context.Contacts.Remove(contactToRemove);
                context.SaveChanges();
                return true;
            }
        }

        #endregion // Create / Save / Delete

        #region Groups

        /// <summary>
        /// Adds the specified items to the specified group.
        /// </summary>
        public void AddToGroup(string groupId, IEnumerable<string> memberIds)
        {
            using (WelleTecEntities ef = new WelleTecEntities(true))
            {
                // Each member id becomes a DistributionList row linking the group's handle to the
                // item with ContactType "Fax". All rows are written in one SaveChanges, and an
                // empty memberIds adds nothing.
                foreach (DistributionList distributionList in memberIds.Select(memberId => new DistributionList
                {
                    ListHandle = Int32.Parse(groupId),
                    ItemHandle = Convert.ToInt32(memberId),
                    ContactType = "Fax"
                }))
                {
                    ef.DistributionLists.Add(distributionList);
                };
                ef.SaveChanges();
            }
        }

        /// <summary>
        /// Removes the specified items from the specified group.
        /// </summary>
        public void RemoveFromGroup(string groupId, IEnumerable<string> memberIds)
        {
            using (WelleTecEntities ef = new WelleTecEntities(true))
            {
                foreach (string memberId in memberIds)
                {
                    int id = Int32.Parse(memberId);
                    int dlId = Int32.Parse(groupId);
                    // First throws if a member is not in the group; this happens before
                    // SaveChanges, so none of the removals are saved.
                    DistributionList distributionListToRemove = ef.DistributionLists.First(dl => dl.ListHandle == dlId && dl.ItemHandle == id);

                    ef.DistributionLists.Attach(distributionListToRemove);
                    ef.DistributionLists.Remove(distributionListToRemove);
                }
                // All removals are saved together in a single call.
                ef.SaveChanges();
            }
        }

        /// <summary>
        /// Returns all the group members for the specified group.
        /// </summary>
        public IEnumerable<string> GetGroupMembers(string groupId)
        {
            using (WelleTecEntities context = new WelleTecEntities(true))
            {
                DbSet<DistributionList> distributionLists = context.DistributionLists;
                int handle = Int32.Parse(groupId);
                // A method group cannot become an expression tree, so this Select binds to
                // Enumerable.Select. Where runs in SQL, the mapping runs in memory, and ToList
                // materializes everything before the context is disposed.
                return distributionLists.Where(contact => contact.ListHandle == handle).Select(DistributionIdToString).ToList();
            }
        }
        /// <summary>
        /// Invariant culture keeps the handle's text free of culture-specific formatting.
        /// </summary>
        private string DistributionIdToString(DistributionList distributionList)
        {
            return distributionList.ItemHandle.ToString(CultureInfo.InvariantCulture);
        }

        #endregion // Groups
    }
}
