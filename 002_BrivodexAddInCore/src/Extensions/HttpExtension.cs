/*
 * Internal helpers that compare an HttpResponseMessage status code by exact equality, with a
 * shorthand for 401 Unauthorized; no ranges such as all 4xx codes match.
 */
using System.Net;
using System.Net.Http;

namespace Brivodex.AddIn.Core.Extensions
{
    public static class HttpExtension
    {
        internal static bool IsUnauthorizedStatusCode(this HttpResponseMessage response)
        {
            return IsStatusCode(response, HttpStatusCode.Unauthorized);
        }

        internal static bool IsStatusCode(this HttpResponseMessage response, HttpStatusCode statusCode)
        {
            return response.StatusCode == statusCode;
        }
    }
}
