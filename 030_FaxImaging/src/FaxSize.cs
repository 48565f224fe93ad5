/*
 * Eight page size choices, data-contract serializable under an empty namespace. Unlike PaperSize,
 * it adds Common, CommonUnlimitedLength and A4TopMargin and has no Custom.
 */
namespace Fax.Imaging
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    public enum FaxSize
    {
        [EnumMember]
        Common,
        
        [EnumMember]
        USLegal,
        
        [EnumMember]
        CommonUnlimitedLength,
        
        [EnumMember]
        B4,
        
        [EnumMember]
        A3,
        
        [EnumMember]
        USLetter,
        
        [EnumMember]
        A4,
        
        [EnumMember]
        A4TopMargin,
    };
}
