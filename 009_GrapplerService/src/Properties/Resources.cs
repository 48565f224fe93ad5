using System.IO;

namespace GrapplerService.Properties
{
    /// <summary>
    /// The service's resources. SamplePage1.png is a blank letter-size placeholder page (the original image is not in
    /// the checkout), embedded under Resources/.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] SamplePage1_png
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("GrapplerService.Resources.SamplePage1.png"))
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
        }
    }
}
