/*
 * Eight resolutions, data-contract serializable under an empty namespace: Standard, Fine and
 * SuperFine, then five N-by-N grades from three to twelve.
 */
namespace Fax.Imaging
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    public enum FaxResolution
    {
        [EnumMember]
        Standard,

        [EnumMember]
        Fine,

        [EnumMember]
        SuperFine,

        [EnumMember]
        ThreeByThree,

        [EnumMember]
        FourByFour,

        [EnumMember]
        SixBySix,

        [EnumMember]
        EightByEight,

        [EnumMember]
        TwelveByTwelve,
    };
}
