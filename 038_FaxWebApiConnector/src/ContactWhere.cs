namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Filters contacts; a null value leaves that filter out.
    /// </summary>
    public class ContactWhere
    {
        public bool? IsShared { get; set; }

        public bool? IsGroup { get; set; }
    }
}
