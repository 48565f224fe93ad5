using System;
using System.IO;
using System.Net;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.Common.Contracts;

namespace AlraVia.Orca.P2PDelivery.Common
{
    /// <summary>
    /// Stamps outgoing service requests with this component, and refuses responses whose authorization
    /// result is not Valid.
    /// </summary>
    public static class ComponentAuthorization
    {
        public static T Authorize<T>(T request) where T : ServiceRequest
        {
            request.ComponentName = Dns.GetHostName();
            request.RequestTimeUtc = DateTime.UtcNow;
            return request;
        }

        public static T Validate<T>(T response) where T : ServiceResponse
        {
            if (response.AuthorizationResult != AuthorizationResultEnum.Valid)
            {
                response.Success = false;
                response.ErrorMessage = "Authorization failed: " + response.AuthorizationResult;
            }
            return response;
        }
    }

    /// <summary>
    /// Paths relative to the folder the service or program runs from.
    /// </summary>
    public static class PathHelper
    {
        public static string LocateServerPath(string path)
        {
            return Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
