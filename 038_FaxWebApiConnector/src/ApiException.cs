using System;
using System.Net;
using Fax.Localization;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Base for errors returned by the web service; the HTTP status is kept alongside the message
    /// so callers can map it back to a response.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(HttpStatusCode statusCode, string message, string detail = null) : base(message)
        {
            StatusCode = statusCode;
            Detail = detail;
        }

        public HttpStatusCode StatusCode { get; private set; }
        public string Detail { get; private set; }

        /// <summary>
        /// Picks the typed subclass for a known status so callers can catch by type; any other
        /// status, 500 included, yields a plain ApiException.
        /// </summary>
        public static ApiException Create(HttpStatusCode statusCode, string message = null, string detail = null)
        {
            switch (statusCode)
            {
                // Forbidden maps to ApiRuleException, so a 403 means a business rule refused the
                // operation rather than a missing login.
                case HttpStatusCode.Forbidden: return new ApiRuleException(message, detail);
                case HttpStatusCode.NotFound: return new ApiNotFoundException(message, detail);
                case HttpStatusCode.BadRequest: return new ApiBadRequestException(message, detail);
                case HttpStatusCode.Conflict: return new ApiConflictException(message, detail);
                case HttpStatusCode.Unauthorized: return new ApiAuthorizationException(message, detail);
                default: return new ApiException(statusCode, message, detail);
            }
        }
    }

    // 403 Forbidden
    // The server understood the request, but is refusing to fulfill it.
    // The request SHOULD NOT be repeated.

    public class ApiRuleException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.Forbidden;

        /// <summary>
        /// A null message falls back to the localized default; the status is fixed by Code and
        /// cannot be overridden.
        /// </summary>
        public ApiRuleException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        /// <summary>
        /// The LocalizedString is passed where a string message is expected, so it is converted
        /// when the exception is built.
        /// </summary>
        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiRuleException), "Default", "The operation is not allowed.");
    }

    // 409 Conflict
    // The request could not be completed due to a conflict with the current state of the resource. This code is only allowed in situations where it is expected that the user might be able to resolve the conflict and resubmit the request.
    // The response body SHOULD include enough information for the user to recognize the source of the conflict. 
    // Ideally, the response entity would include enough information for the user or user agent to fix the problem; however, that might not be possible and is not required.

    public class ApiConflictException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.Conflict;

        public ApiConflictException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiConflictException), "Default", "The operation cannot be performed due to a conflict.");
    }

    // 404 Not Found
    // The server has not found anything matching the Request-URI.

    public class ApiNotFoundException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.NotFound;

        public ApiNotFoundException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiNotFoundException), "Default", "The item does not exist.");
    }

    // 400 Bad Request
    // The request could not be understood by the server due to malformed syntax. The client SHOULD NOT repeat the request without modifications.

    public class ApiBadRequestException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.BadRequest;

        public ApiBadRequestException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiBadRequestException), "Default", "The request is incorrect or invalid.");
    }

    // 401 Unauthorized
    // The request requires user authentication.

    public class ApiAuthorizationException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.Unauthorized;

        public ApiAuthorizationException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiAuthorizationException), "Default", "You do not have permission to perform the requested operation.");

        /// <summary>
        /// Offered for sign-in failures; callers pass it explicitly, since the constructor default
        /// is DefaultMessage.
        /// </summary>
        public static readonly LocalizedString IncorrectCredentials = new LocalizedString(typeof(ApiAuthorizationException), "IncorrectCredentials", "The username or password is incorrect.");
    }

    // 500 Internal Server Error
    // The server encountered an unexpected condition which prevented it from fulfilling the request.

    public class ApiServerException : ApiException
    {
        public const HttpStatusCode Code = HttpStatusCode.InternalServerError;

        public ApiServerException(string message = null, string detail = null) : base(Code, message ?? DefaultMessage, detail) { }


        public static readonly LocalizedString DefaultMessage = new LocalizedString(typeof(ApiServerException), "Default", "An internal server error occurred, please try again.");
    }
}
