namespace Fax.Imaging
{
    /// <summary> Class helpful in converting images between formats. </summary>
    public class ImageConverter
    {
    }
}
