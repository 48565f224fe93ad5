/*
 * Reads billing codes from the entity context and maps each one to the GrappleBillingCode API
 * shape. Get returns an optionally paged list with a total count, and GetSingle returns one code
 * found by its handle. Each call opens its own context and disposes it before returning.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grappler;
using WelleTec.Tools.Configuration;

namespace GrapplerService
{
    public class GrappleBillingCodeService : IGrappleBillingCodeService
    {
        public GrappleResultSet<GrappleBillingCode> Get(int? skip, int? take)
        {
            using (var db = new WelleTecEntities(true))
            {
                // Ordering by handle gives Skip and Take a fixed sequence, so the same skip value
                // returns the same page on every call.
                var billingCodes = db.BillingCodes.OrderBy(p => p.handle);
                IQueryable<BillingCode> query = billingCodes;
                if (skip.HasValue)
                {
                    query = query.Skip(skip.Value);
                }
                if (take.HasValue)
                {
                    query = query.Take(take.Value);
                }
                // Rows are materialized before mapping, so the projection runs in memory, and a
                // null Flags maps to 0. TotalCount counts the unpaged set: for example, skip 10
                // and take 5 over 23 codes gives 5 items and a total of 23.
                return new GrappleResultSet<GrappleBillingCode>
                {
                    Items = query.ToList().Select(bc => new GrappleBillingCode
                    {
                        Id = bc.handle.ToString(CultureInfo.InvariantCulture),
                        BillInfo1 = bc.BillInfo1,
                        BillInfo2 = bc.BillInfo2,
                        Description = bc.Description,
                        Flags = bc.Flags.GetValueOrDefault()
                    }).ToList(),
                    TotalCount = billingCodes.Count()
                };
            }
        }

        public GrappleBillingCode GetSingle(string id)
        {
            using (var db = new WelleTecEntities(true))
            {
                // A non-numeric id throws FormatException. First throws InvalidOperationException
                // when no code has that handle.
                var handle = int.Parse(id);
                var bc = db.BillingCodes.First(p => p.handle == handle);
                return new GrappleBillingCode
                {
                    Id = bc.handle.ToString(CultureInfo.InvariantCulture),
                    BillInfo1 = bc.BillInfo1,
                    BillInfo2 = bc.BillInfo2,
                    Description = bc.Description,
                    Flags = bc.Flags.GetValueOrDefault()
                };
            }
        }
    }
}
