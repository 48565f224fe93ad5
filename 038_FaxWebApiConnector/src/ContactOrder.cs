namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Sort order for contacts; None is the default key.
    /// </summary>
    public class ContactOrder : Order<ContactOrderBy>
    {
        public ContactOrder(string name)
            : base(name, ContactOrderBy.None)
        {
        }
    }
}
