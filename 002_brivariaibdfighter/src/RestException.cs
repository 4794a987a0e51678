/*
 * Error types for REST calls. RestErrorResponse is the JSON error body, RestException adds the
 * HTTP status and reason, and RestExceptionHandler is the thrown exception whose Data carries
 * them.
 */
using System;
using System.Net;

namespace brivaria.ibdfighter
{
    public class RestException : RestErrorResponse
    {
        public HttpStatusCode httpStatusCode;
        public string httpResponse;

        /// <summary>
        /// Starts every field at zero or empty, so a fresh instance has no null strings.
        /// </summary>
        public RestException()
        {
            httpStatusCode = 0;
            httpResponse = "";      
            code = 0;
            result = "";
            template = "";
        }
    }

    public class RestErrorResponse
    {
        public int code;
        public string result;
        public string template;
    }

    public class RestExceptionHandler : Exception
    {
        public RestExceptionHandler()
        {
        }

        public RestExceptionHandler(string message)
            : base(message)
        {
        }

        public RestExceptionHandler(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
