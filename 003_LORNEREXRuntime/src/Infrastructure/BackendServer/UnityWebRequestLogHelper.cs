/*
 * Formats a request's result, URL, error, response code and response headers into one multi-line
 * string for logging. The request must not be null.
 */
using UnityEngine.Networking;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public static class UnityWebRequestLogHelper
    {
        public static string GetMessage(UnityWebRequest request)
        {
            return $"Result: {request.result}\n" +
                   $"Url: {request.url}\n" +
                   $"Error: {request.error}\n" +
                   $"ResponseCode: {request.responseCode}\n" +
                   $"ResponseHeaders: {request.GetResponseHeaders()}\n";
        }
    }
}
