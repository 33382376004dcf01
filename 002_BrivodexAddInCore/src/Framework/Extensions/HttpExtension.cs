/*
 * Status checks on HttpResponseMessage that compare against one exact code;
 * IsUnauthorizedStatusCode is IsStatusCode fixed to 401.
 */
using System.Net;
using System.Net.Http;

namespace Brivodex.AddIn.Core.Framework.Extensions
{
    public static class HttpExtension
    {
        internal static bool IsUnauthorizedStatusCode(this HttpResponseMessage response)
        {
            return response.IsStatusCode(HttpStatusCode.Unauthorized);
        }

        internal static bool IsStatusCode(this HttpResponseMessage response, HttpStatusCode statusCode)
        {
            return response.StatusCode == statusCode;
        }
    }
}
