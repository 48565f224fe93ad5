namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Filters document activity; Detailed asks for the detailed entries too.
    /// </summary>
    public class DocumentActivityWhere
    {
        public bool? Detailed { get; set; }
    }
}
