using System;
using System.Configuration;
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

        /// <summary>
        /// Scheme and port come from <see cref="GrappleServiceAddress"/>, and so does the host when none is given.
        /// </summary>
        public GrappleServiceClient(string host)
            : base(GrappleServiceAddress.Current.Scheme, host ?? GrappleServiceAddress.Current.Host, GrappleServiceAddress.Current.Port, DefaultPath)
        {
            // The constructor creates the channel; the connection is made at the first call, so a host that
            // cannot be reached fails there.
            Open();
        }
    }

    /// <summary>
    /// Where the Grapple services listen and the clients connect: the appSettings value "GrappleServiceUri"
    /// (for example net.tcp://127.0.0.1:63636/), else net.tcp on this machine at the default port.
    /// </summary>
    public static class GrappleServiceAddress
    {
        public const string SettingName = "GrappleServiceUri";

        public static Uri Current { get; set; } = ConfigurationManager.AppSettings[SettingName] != null
            ? new Uri(ConfigurationManager.AppSettings[SettingName])
            : new UriBuilder(GrappleServiceClient<object>.DefaultScheme, "localhost", GrappleServiceClient<object>.DefaultPort).Uri;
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
