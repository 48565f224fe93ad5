using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Fax.Localization;

namespace Fax.Wcf
{
    /// <summary>
    /// Provides helper methods for creating and verifying WCF endpoints.
    /// </summary>
    public static class WcfEndpointHelper
    {
        /// <summary>
        /// Creates the fax endpoint binding.
        /// </summary>
        /// <param name="scheme">The URI scheme. A null scheme yields a net.tcp binding.</param>
        /// <param name="maxMessageSize">The max message size. Max int by default.</param>
        /// <returns>Configured binding.</returns>
        public static Binding CreateBinding(string scheme, int? maxMessageSize = null)
        {
            if (!maxMessageSize.HasValue)
            {
                maxMessageSize = int.MaxValue;
            }

            switch (scheme)
            {
                case null:
                case "net.tcp":
                    return new NetTcpBinding
                               {
                                   TransferMode = TransferMode.Streamed,
                                   MaxConnections = 42,
                                   Security = new NetTcpSecurity {Mode = SecurityMode.Transport},
                                   MaxReceivedMessageSize = maxMessageSize.Value,
                                   MaxBufferSize = maxMessageSize.Value,
                                   ReaderQuotas =
                                       {
                                           MaxArrayLength = maxMessageSize.Value,
                                           MaxBytesPerRead = maxMessageSize.Value,
                                           MaxDepth = maxMessageSize.Value,
                                           MaxNameTableCharCount = maxMessageSize.Value,
                                           MaxStringContentLength = maxMessageSize.Value
                                       }
                               };
                case "http":
                case "https":
                    return new BasicHttpBinding
                               {
                                   Security = new BasicHttpSecurity { Mode = scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None },
                                   MaxReceivedMessageSize = maxMessageSize.Value,
                                   MaxBufferSize = maxMessageSize.Value,
                                   MaxBufferPoolSize = maxMessageSize.Value,
                                   ReaderQuotas =
                                       {
                                           MaxArrayLength = maxMessageSize.Value,
                                           MaxBytesPerRead = maxMessageSize.Value,
                                           MaxDepth = maxMessageSize.Value,
                                           MaxNameTableCharCount = maxMessageSize.Value,
                                           MaxStringContentLength = maxMessageSize.Value
                                       }
                               };
            }
            throw new ArgumentException(new LocalizedString(typeof(WcfEndpointHelper), "CreateBinding.UnsupportedScheme", "The URI scheme {0} is not supported.", scheme));
        }

        /// <summary>
        /// Creates the service endpoint URI.
        /// </summary>
        /// <param name="scheme">Service URI scheme.</param>
        /// <param name="host">Service host.</param>
        /// <param name="port">Service port.</param>
        /// <param name="contractName">Service contact name.</param>
        /// <param name="path">Optional service URI path.</param>
        /// <returns>Service URI.</returns>
        public static Uri CreateUri(string scheme, string host, int port, string contractName, string path = null)
        {
            if (!string.IsNullOrEmpty(path) && !path.EndsWith("/"))
            {
                path = path + "/";
            }
            UriBuilder builder = new UriBuilder
                                     {
                                         Scheme = scheme,
                                         Host = host,
                                         Port = port,
                                         Path = path + contractName
                                     };
            return builder.Uri;
        }

        /// <summary>
        /// Gets the service URI for the specified contract type.
        /// </summary>
        /// <typeparam name="TContract">Contract type.</typeparam>
        /// <param name="scheme">Service URI scheme (e.g. "net.tcp" or "http").</param>
        /// <param name="host">Service URI host.</param>
        /// <param name="port">Service URI port.</param>
        /// <param name="path">Optional service URI path.</param>
        /// <returns>Service URI.</returns>
        public static Uri CreateUri<TContract>(string scheme, string host, int port, string path = null)
        {
            return CreateUri(scheme, host, port, typeof(TContract), path);
        }

        /// <summary>
        /// Creates a service URI for the specified contract type.
        /// </summary>
        /// <param name="scheme">Service URI scheme (e.g. "net.tcp" or "http").</param>
        /// <param name="host">Service URI host.</param>
        /// <param name="port">Service URI port.</param>
        /// <param name="contractType">The contract type.</param>
        /// <param name="path">Optional service URI path.</param>
        /// <returns>Service URI.</returns>
        public static Uri CreateUri(string scheme, string host, int port, Type contractType, string path = null)
        {
            return CreateUri(scheme, host, port, GetContractName(contractType), path);
        }

        /// <summary>
        /// Gets the WCF contract name.
        /// </summary>
        /// <param name="contractType">Contract type.</param>
        /// <returns>WCF contract name.</returns>
        public static string GetContractName(Type contractType)
        {
            object[] attributes = contractType.GetCustomAttributes(typeof(ServiceContractAttribute), true);
            if (attributes.Length != 1)
            {
                throw new InvalidOperationException(string.Format("Type '{0}' does not have a [ServiceContract] attribute.", contractType.FullName));
            }
            ServiceContractAttribute attribute = (ServiceContractAttribute)attributes[0];
            return attribute.Name ?? contractType.Name;
        }
    }
}
