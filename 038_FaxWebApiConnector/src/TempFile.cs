/*
 * Describes a stored temporary file by id, name, content type, path and user id; Id satisfies IId.
 */
namespace Fax.WebApi.Connector
{
    public class TempFile : IId
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string ContentType
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public string UserId
        {
            get;
            set;
        }
    }
}
