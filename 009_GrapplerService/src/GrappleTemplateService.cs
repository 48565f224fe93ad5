/*
 * Exposes cover sheets from the database as Grapple templates, each typed Coversheet with HTML
 * content, through a paged listing and a single lookup. GetImage does not read the database: for
 * any id it renders one embedded sample PNG resource, resized to the requested size.
 */
using System;
using System.Linq;
using System.Globalization;
using Grappler;

namespace GrapplerService
{
    public class GrappleTemplateService : IGrappleTemplateService
    {
        public GrappleResultSet<GrappleTemplate> Get(string forOwnerId, int? skip, int? take)
        {
            using (var db = new WelleTecEntities(true))
            {
                IQueryable<CoverSheet> results = db.CoverSheets;

                // Only page is ordered and paged, and results stays the full set, so TotalCount
                // counts all cover sheets and not just the page.
                IQueryable<CoverSheet> page = results.OrderBy(c => c.handle);

                if (skip.HasValue)
                    page = page.Skip(skip.Value);

                if (take.HasValue)
                    page = page.Take(take.Value);


                return new GrappleResultSet<GrappleTemplate>
                {
                    Items = page.ToList().Select(ToGrappleTemplate).ToList(),
                    TotalCount = results.Count()
                };
            }
        }

        public byte[] GetImage(string id, double? hdpi, double? vdpi, int? width, int? height, out string mediaType)
        {
            // Width and height each fall back to the source image's size when null, so leaving
            // both out returns the sample at its native size.
            using (var stream = new System.IO.MemoryStream(Properties.Resources.SamplePage1_png))
            using (var srcBitmap = new System.Drawing.Bitmap(stream))
            using (var resizedBitmap = new System.Drawing.Bitmap(srcBitmap, width ?? srcBitmap.Width, height ?? srcBitmap.Height))
            using (var ms = new System.IO.MemoryStream())
            {
                resizedBitmap.SetResolution(height ?? srcBitmap.Height, width ?? srcBitmap.Width);

                // mediaType is assigned before Save, so the out parameter is set on every
                // successful return.
                mediaType = "image/png";
                resizedBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public GrappleTemplate GetSingle(string id)
        {
            using (var db = new WelleTecEntities(true))
            {
                var handle = int.Parse(id);

                return ToGrappleTemplate(db.CoverSheets.SingleOrDefault(c => c.handle == handle));
            }
        }

        /// <summary>
        /// Id is the handle written as invariant-culture digits and Name comes from CoverSheetID.
        /// TemplateType and ContentType are the same for every row.
        /// </summary>
        private static GrappleTemplate ToGrappleTemplate(CoverSheet fcs)
        {
            return new GrappleTemplate
            {
                Id = fcs.handle.ToString(CultureInfo.InvariantCulture),
                Name = fcs.CoverSheetID,
                Description = fcs.Description,
                TemplateType = "Coversheet",
                ContentType = GrappleTemplate.ContentTypes.Html,
                
            };
        }
    }
}
