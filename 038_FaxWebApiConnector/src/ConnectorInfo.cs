/*
 * Carries a connector name, a server string and the server's DateTime as plain settable
 * properties; IConfigService.Initialize returns it.
 */
using System;

namespace Fax.WebApi.Connector
{
    public class ConnectorInfo
    {
        public string Name
        {
            get;
            set;
        }

        public string Server
        {
            get;
            set;
        }

        public DateTime ServerTime
        {
            get;
            set;
        }
    }
}
