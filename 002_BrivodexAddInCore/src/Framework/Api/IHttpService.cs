/*
 * Declares an HTTP client wrapper with one blocking GET, asynchronous GET, stream and POST calls,
 * and a default Authorization header that callers can read and replace.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Brivodex.AddIn.Core.Framework.Api
{
    public interface IHttpService
    {
        HttpResponseMessage Get(Uri requestUri);
        Task<HttpResponseMessage> GetAsync(Uri requestUri);
        Task<Stream> GetStreamAsync(Uri requestUri);
        Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content);
        AuthenticationHeaderValue DefaultAuthorizationHeader { get; set; }
    }
}
