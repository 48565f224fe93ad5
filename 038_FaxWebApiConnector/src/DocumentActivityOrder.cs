namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Sort order for documentactivitys; None is the default key.
    /// </summary>
    public class DocumentActivityOrder : Order<DocumentActivityOrderBy>
    {
        public DocumentActivityOrder(string name)
            : base(name, DocumentActivityOrderBy.None)
        {
        }
    }
}
