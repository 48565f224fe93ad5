namespace Fax.WebApi
{
    /// <summary>
    /// One recipient of a send job.
    /// </summary>
    public class Recipient
    {
        public string ContactId { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string FaxNumber { get; set; }
        public string PhoneNumber { get; set; }
    }
}
