/*
 * Lists and reads templates; GetImage renders one with macro values and an optional size,
 * returning the bytes and passing back their media type through an out parameter.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    public interface ITemplateService
    {
        ResultSet<Template> Get(string forUserId, Paging paging);

        Template GetSingle(string id);

        byte[] GetImage(string id, Dictionary<string, string> macros, double? hdpi, double? vdpi, int? width, int? height, out string mediaType);
    }
}
