/*
 * Lists tags by an optional related type and id; Create and Save each return a Tag.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    public interface ITagService
    {
        List<Tag> Get(TagType? relatedType, string relatedId);

        Tag GetSingle(string id);

        Tag Create(Tag tag);

        Tag Save(Tag tag);
    }
}
