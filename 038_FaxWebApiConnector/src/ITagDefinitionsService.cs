/*
 * Returns every tag definition as a plain sequence, without paging.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    public interface ITagDefinitionsService
    {
        IEnumerable<TagDefinition> Get();
    }
}
