/*
 * Copies tags into new Tag objects that carry the same id, relation, name, value and ETag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fax.WebApi.Connector
{
    public static class TagExtensions
    {
        public static Tag Clone(this Tag tag)
        {
            return new Tag()
            {
                Id = tag.Id,
                RelatedId = tag.RelatedId,
                RelatedType = tag.RelatedType,
                Name = tag.Name,
                Value = tag.Value,
                ETag = tag.ETag
            };
        }

        public static IEnumerable<Tag> Clone(this IEnumerable<Tag> tags)
        {
            // A lazy Select, so each enumeration produces fresh clones.
            return tags.Select(Clone);
        }
    }
}
