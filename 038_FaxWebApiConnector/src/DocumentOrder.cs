namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Sort order for documents; None is the default key.
    /// </summary>
    public class DocumentOrder : Order<DocumentOrderBy>
    {
        public DocumentOrder(string name)
            : base(name, DocumentOrderBy.None)
        {
        }
    }
}
