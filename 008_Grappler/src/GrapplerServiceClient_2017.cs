using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

using Fax.Wcf;

namespace Grappler
{
    /// <summary>
    /// Client for the send contract, connected as soon as it is constructed.
    /// </summary>
    public class GrappleSendServiceClient : GrappleServiceClient<IGrappleSendService>
    {
        public GrappleSendServiceClient(string host)
            : base(host) { }
    }

    /// <summary>
    /// Base for every service client; all of them share one scheme, port and path and differ only
    /// in the contract type T.
    /// </summary>
    public class GrappleServiceClient<T> : WcfClient<T>
    {
        /// <summary>
        /// Every service on the host uses this one port, so all of these clients reach the same
        /// endpoint.
        /// </summary>
        public const int DefaultPort = 63636;
        public const string DefaultPath = "";
        public static readonly string DefaultScheme = "net.tcp";

        public GrappleServiceClient(string host)
            : base(DefaultScheme, host, DefaultPort, DefaultPath)
        {
            // The constructor opens the channel, so building any client connects at once and a
            // host that cannot be reached fails here, not at the first call.
            Open();
        }
    }

    public class GrappleSettingsServiceClient : GrappleServiceClient<IGrappleSettingsService>
    {
        public GrappleSettingsServiceClient(string host)
            : base(host) { }
    }
    public class GrappleTagDefinitionServiceClient : GrappleServiceClient<IGrappleTagDefinitionService>
    {
        public GrappleTagDefinitionServiceClient(string host)
            : base(host) { }
    }
    public class GrappleTagServiceClient : GrappleServiceClient<IGrappleTagService>
    {
        public GrappleTagServiceClient(string host)
            : base(host) { }
    }
    public class GrappleTemplateServiceClient : GrappleServiceClient<IGrappleTemplateService>
    {
        public GrappleTemplateServiceClient(string host)
            : base(host) { }
    }
    public class GrappleUserServiceClient : GrappleServiceClient<IGrappleUserService>
    {
        public GrappleUserServiceClient(string host)
            : base(host) { }
    }
}
