/*
 * Fax page color modes, BlackAndWhite (0), Grayscale (1) and Color (2), which serialize by name
 * through DataContract with an empty namespace.
 */
namespace Fax.Imaging
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    public enum FaxColorMode
    {
        [EnumMember]
        BlackAndWhite = 0,
        [EnumMember]
        Grayscale = 1,
        [EnumMember]
        Color = 2
    }
}
