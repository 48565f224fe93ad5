/*
 * Identifies a user by Id, with a display name, fax number and email address. Links starts as an
 * empty array, so it can be enumerated at once.
 */
using System.Diagnostics;

namespace Fax.WebApi
{
    [DebuggerDisplay("Id={Id}, DisplayName={DisplayName}, FaxNumber={FaxNumber}, EmailAddress={EmailAddress}")]
    public class User : IId
    {
        public User()
        {
            Links = new Link[0];
        }
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string FaxNumber { get; set; }
        public string EmailAddress { get; set; }
        public Link[] Links { get; set; }
    }
}
