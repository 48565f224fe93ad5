/*
 * Pairs a fax resolution with a page size; Create filters these by resolution.
 */
namespace Fax.Imaging
{
    public class FaxPage
    {
        public FaxResolution FaxResolution { get; set; }

        public FaxSize FaxSize { get; set; }
    }
}
