using System;

namespace ApiAccess
{
    /// <summary>
    /// Thrown by every client when the backend answers with a status other than success, or with
    /// a body that cannot be read.
    /// </summary>
    public partial class ApiException : Exception
    {
        public int StatusCode { get; private set; }
        public string Response { get; private set; }

        public ApiException(string message, int statusCode, string response, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }
}
