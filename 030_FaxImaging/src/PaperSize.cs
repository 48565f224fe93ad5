/*
 * Six paper sizes, data-contract serializable under an empty namespace. Custom is first, so it is
 * the enum's default value.
 */
namespace Fax.Imaging
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    public enum PaperSize
    {
        [EnumMember]
        Custom,

        [EnumMember]
        IsoA3,
        
        [EnumMember]
        IsoA4,
        
        [EnumMember]
        IsoB4,
        
        [EnumMember]
        USLetter,

        [EnumMember]
        USLegal,
    };
}
