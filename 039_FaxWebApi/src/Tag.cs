/*
 * A name-value tag attached to a related object, which is identified by RelatedType and RelatedId,
 * and carrying an ETag. Name and Value start as empty strings and Links as an empty array; the
 * other fields start null.
 */
using System.Diagnostics;

namespace Fax.WebApi
{
    [DebuggerDisplay("Id={Id} Name={Name} Value={Value} RelatedType={RelatedType} RelatedId={RelatedId}")]
    public class Tag : IId
    {
        public Tag() {
            Name = "";
            Value = "";
            Links = new Link[0];
        }
        public string Id { get; set; }
        [EnumNameType(typeof(TagType))]
        public string RelatedType { get; set; }
        public string RelatedId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string ETag { get; set; }
        public Link[] Links { get; set; }

    }
}
