using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grappler;

namespace GrapplerService
{
    /// <summary>
    /// This service manages GRAPPLE User in the Grapple.exe universe.
    /// It can Get a collection of Users and GetSingle a single User
    /// </summary>
    public class GrappleUserService : IGrappleUserService
    {
        /// <summary>
        /// Return a collection of GrappleUser for the owner on behalf of the
        /// User represented by grappleApiPrincipal.
        /// 
        /// GrappleApiPrincipal - Who is requesting the result
        /// forUserIdToFilter - The handle of the WelleTec User whose group the result is limited to
        /// toGrappleUserWhere - Filtering the result
        /// skip and take - Implements paging, skip optional returned record and then return optional number of records
        /// order - Orders the result set
        /// find - free form text search across the user
        /// </summary>
        public GrappleResultSet<GrappleUser> Get(GrappleApiPrincipal grappleApiPrincipal, 
            string forUserIdToFilter, GrappleUsersWhere toGrappleUserWhere, int? skip, int? take, 
            GrappleUserOrder order, string find)
        {
            // Every query in this method runs inside this one context, so the lists must be
            // materialized before the using block ends.
            using (WelleTecEntities ctx = new WelleTecEntities(true))
            {
                var users = ctx.Users.AsQueryable();

                //If a requesting user has been set filter the result to that user's group
                var filterhandle = 0; 
                // A null or empty filter means no group restriction, and filterhandle stays 0 and
                // is never used.
                var isfilter = !string.IsNullOrEmpty(forUserIdToFilter);
                if(isfilter)
                {
                    // int.Parse throws FormatException on a non-numeric filter, before any
                    // database query runs.
                    filterhandle = int.Parse(forUserIdToFilter);
                }

                // Filter out users who are Group Admins

                users = users.Where(u => (u.UserFlags2 & (int)User.GroupLevelType.GLT_GROUPADMIN) == (int)User.GroupLevelType.GLT_USER);

                //Search for the requested term.
                if (!string.IsNullOrWhiteSpace(find))
                {
                    // Contains on the four columns becomes a SQL LIKE test, so case sensitivity
                    // follows the database collation.
                    users = Find(users, find);
                }

                //Order the result set
                users = OrderBy(users, order);

                //Paging of the result set, first Skip, then Take.
                var query1 = users;
                // The group filters below page again after filtering.
                if (skip != null)
                {
                    query1 = query1.Skip((int) skip);
                }
                if (take != null)
                {
                    query1 = query1.Take((int) take);
                }


                // Throws if OwnerId is not numeric, and Single throws unless exactly one user has
                // that handle.
                int requestingHandle = int.Parse(grappleApiPrincipal.Identity.OwnerId);
                User requestingUser = ctx.Users.Single(u => u.handle == requestingHandle); 

                // A null toGrappleUserWhere throws NullReferenceException here, and an unknown
                // Usage reaches the default case.
                switch (toGrappleUserWhere.Usage)
                {
                    //If peer, return all WelleTec Users, no other exclusions
                    case GrappleUserUsage.Peer:

                        // Only the UF_SUPER_USER bit is tested, so other flag bits do not affect
                        // the result.
                        var isSuperUser = (requestingUser.UserFlags & (long) User.UserFlagType.UF_SUPER_USER) > 0;// Admin account

                        if (isSuperUser)
                        {
                            if (!isfilter)                            
                            {
                                // TotalCount counts the searched set before paging, so it can
                                // exceed the number of items returned.
                                return new GrappleResultSet<GrappleUser>
                                {
                                    Items = query1.ToList().Select(UserToOwner).ToList(),
                                    TotalCount = users.Count()
                                };
                            }
                            else
                            {
                                // Single throws if the filter handle matches no user or more than
                                // one.
                                var groupFilterHandle = ctx.Users.Single(u => u.handle == filterhandle).GroupID;
                                users = users.Where(u => u.GroupID == groupFilterHandle);
                                query1 = Page(users, skip, take);
                                return new GrappleResultSet<GrappleUser>
                                {
                                    Items = query1.ToList().Select(UserToOwner).ToList(),
                                    TotalCount = users.Count()
                                };
                            }
                        }
                        else
                        {
                            // The user isn't the Admin and therefore might
                            // be able to see only users within the Groups
                            // they've been added as an admin to
                            // a bunch or potentially one group

                            // Get a list of all the Groups this user can administer

                        List<int> groupsWhereAdmin = ctx.Groups
                                .Where(g => g.Admin.ToUpper() == requestingUser.UserID.ToUpper()
                                   || g.AltAdmin.ToUpper() == requestingUser.UserID.ToUpper())
                            .Select(gr=> gr.handle).ToList();

                            // The groups list is read into memory first, so this Contains becomes
                            // a SQL IN list of group handles. An empty list returns no items.
                            users = users.Where(u => groupsWhereAdmin.Contains((int)u.GroupID));

                            // The group filter narrows the administered groups further; it never
                            // widens them.
                            if (isfilter)
                            {
                                var groupFilterHandle = ctx.Users.Single(u => u.handle == filterhandle).GroupID;
                                users = users.Where(u => u.GroupID == groupFilterHandle);
                            }
                            query1 = Page(users, skip, take);
                            
                            // TotalCount counts only the users the caller can see, before paging.
                            return new GrappleResultSet<GrappleUser>
                            {
                                Items = query1.ToList().Select(UserToOwner).ToList(),
                                TotalCount = users.Count()
                            };
                        }

                    //If Sender, exclude the requesting user
                    case GrappleUserUsage.Sender:
                        //We don't want to be able to use our selves for sender. But for SenderRecipient we want to be able to
                        //send it to ourselves as well.
                        users = users.Where(u => u.handle != requestingHandle);
                        query1 = Page(users, skip, take);
                        // The reassigned users and query1 both exclude the requesting user in the
                        // Peer case.
                        goto case GrappleUserUsage.Peer;

                    //If Recipient, exclude the requesting user
                    case GrappleUserUsage.Recipient:
                        //We don't want to be able to use our selves for sender. But for SenderRecipient we want to be able to
                        //send it to ourselves as well.
                        users = users.Where(u => u.handle != requestingHandle);
                        query1 = Page(users, skip, take);
                        goto case GrappleUserUsage.Peer;

                    //If Admin, exclude all users but the Admin account.
                    case GrappleUserUsage.Administrator:// Admin account
                        // This filter runs before paging, so the administrator account is found
                        // wherever it sorts.
                        return new GrappleResultSet<GrappleUser>
                        {
                            Items = Page(users.Where(u => u.UserID == "ADMINISTRATOR"), skip, take).ToList().Select(UserToOwner).ToList(),
                            TotalCount = users.Count()
                        };

                    //If Port, just like Admin, exclude everything but the Admin Account.
                    case GrappleUserUsage.Port:// Admin account
                        return new GrappleResultSet<GrappleUser>
                        {
                            Items = Page(users.Where(u => u.UserID == "ADMINISTRATOR"), skip, take).ToList().Select(UserToOwner).ToList(),
                            TotalCount = users.Count()
                        };

                    // Reached only by a Usage value with no case above.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Get a single GrappleUser by its unique WelleTec handle as an Id
        /// </summary>
        public GrappleUser GetSingle(string id)
        {
            // Parsed before the context opens, so a non-numeric id throws before any connection is
            // made.
            int handle = int.Parse(id);
            using (WelleTecEntities ctx = new WelleTecEntities(true))
            {
                // Throws InvalidOperationException when no user has this handle.
                return UserToOwner(ctx.Users.Single(user => user.handle == handle));
            }
        }

        /// <summary>
        /// Save a new GrappleUser and return the identity
        /// assigned to the saved user.
        /// </summary>
        public string Save(GrappleUser owner)
        {
            using (WelleTecEntities ctx = new WelleTecEntities(true))
            {
                // The handle is taken from owner.Id, so the caller supplies the identity that is
                // returned below.
                var user = ctx.Users.Add(OwnerToUser(owner));
                try
                {
                    ctx.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    // Only DbUpdateException is translated, using "Id" as the field name; other
                    // exceptions pass through unchanged.
                    throw ServiceHelper.TranslateSqlException(ex, "Id");
                }

                return user.handle.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Falls back to UserID when UserName is null, empty or whitespace, so DisplayName is
        /// always filled when UserID is.
        /// </summary>
        private static GrappleUser UserToOwner(User user)
        {
            return new GrappleUser
            {
                DisplayName = !String.IsNullOrWhiteSpace(user.UserName) ? user.UserName : user.UserID,
                Id = user.handle.ToString(CultureInfo.InvariantCulture),
            };
        }

        /// <summary>
        /// Only the handle and name are copied, so every other User column stays at its default. A
        /// non-numeric Id throws here.
        /// </summary>
        private static User OwnerToUser(GrappleUser user)
        {
            return new User
            {
                handle = int.Parse(user.Id),
                UserName = user.DisplayName,
            };
        }

        private static IQueryable<User> Page(IQueryable<User> query, int? skip, int? take)
        {
            if (skip != null)
            {
                query = query.Skip((int) skip);
            }
            if (take != null)
            {
                query = query.Take((int) take);
            }
            return query;
        }

        private static IQueryable<User> OrderBy(IQueryable<User> query, GrappleUserOrder order)
        {
            switch (order.GrappleUserOrderBy)
            {
                case GrappleUserOrderBy.DisplayName:
                    return order.Ascending ? query.OrderBy(user => user.UserName) : query.OrderByDescending(user => user.UserName);
                default:
                    // Every order value other than DisplayName sorts by UserID.
                    return order.Ascending ? query.OrderBy(user => user.UserID) : query.OrderByDescending(user => user.UserID);
            }
        }

        private static IQueryable<User> Find(IQueryable<User> query, string find)
        {
            return query.Where(user => user.UserName.Contains(find) || user.UserID.Contains(find) || user.EmailAddr.Contains(find) || user.NWDSName.Contains(find));
        }
    }
}
