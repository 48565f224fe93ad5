/*
 * Three colour modes (black and white, grayscale, colour), data-contract serializable under an
 * empty XML namespace.
 */
namespace Fax.Imaging
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    public enum FaxColorMode
    {
        [EnumMember]
        BlackAndWhite,
        
        [EnumMember]
        Grayscale,
        
        [EnumMember]
        Color
    };
}
