/*
 * Describes the service root: version and build strings, connector, server name and time, and the
 * current account and user.
 */
using System;

namespace Fax.WebApi
{
    public class Root
    {
        public string Version { get; set; }
        public string Build { get; set; }
        public string Connector { get; set; }
        public string Server { get; set; }
        public DateTime ServerTime { get; set; }
        public Account Account { get; set; }
        public User User { get; set; }
    }
}
