/*
 * Lists and looks up printers in the WelleTec database, turning each row into a GrapplePrinter
 * whose Id is its NetPrintID and whose Name is its Description. Each call opens and disposes its
 * own context, so calls share no state.
 */
using System;
using System.Linq;
using Grappler;

namespace GrapplerService
{
    public class GrapplePrinterService : IGrapplePrinterService
    {
        public GrappleResultSet<GrapplePrinter> Get(int? skip, int? take)
        {
            using (var db = new WelleTecEntities(true))
            {
                // sort by print id
                IQueryable<Printer> results = db.Printers
                    .OrderBy(p => p.NetPrintID);

                // Only page gets Skip and Take, and results stays the full ordered set, so
                // TotalCount counts every printer. For example, 25 printers with skip 10 and take
                // 10 give 10 items and a TotalCount of 25.
                var page = results;

                if (skip.HasValue)
                    page = page.Skip(skip.Value);

                if (take.HasValue)
                    page = page.Take(take.Value);


                // page.ToList() runs the paged query before mapping, so the GrapplePrinter
                // projection happens in memory, and results.Count() is a separate query.
                return new GrappleResultSet<GrapplePrinter>
                {

                    Items = page.ToList().Select(printer => new GrapplePrinter
                    {
                        Id = printer.NetPrintID,
                        Name = printer.Description
                    }).ToList(),

                    TotalCount = results.Count()
                };
            }
        }

        public GrapplePrinter GetSingle(string id)
        {
            using (var db = new WelleTecEntities(true))
            {
                // First throws when no printer has this NetPrintID, so an unknown id comes back as
                // an exception, not null.
                var result = db.Printers.First(p => p.NetPrintID == id);

                return new GrapplePrinter
                {
                    Id = result.NetPrintID,
                    Name = result.Description
                };
            }
        }
    }
}
