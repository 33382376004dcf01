/*
 * Wraps one HttpClient behind IHttpService, passing GET, stream and POST requests straight through
 * to it. The timeout and default Authorization header are properties of that shared client, so a
 * change to either applies to every later request made through this instance.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Framework.Api;

namespace Brivodex.AddIn.Core.Api
{
    public class HttpService: IHttpService
    {
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// HttpClient rejects changes to Timeout once it has sent its first request, so set this
        /// before calling any request method.
        /// </summary>
        public TimeSpan Timeout { get => _client.Timeout; set => _client.Timeout = value; }

        public HttpResponseMessage Get(Uri requestUri)
        {
            // Blocks the calling thread until the response arrives; a failed request surfaces as
            // an AggregateException from Result.
            return GetAsync(requestUri).Result;
        }

        public Task<HttpResponseMessage> GetAsync(Uri requestUri)
        {
            return _client.GetAsync(requestUri);
        }

        public Task<Stream> GetStreamAsync(Uri requestUri)
        {
            return _client.GetStreamAsync(requestUri);
        }

        public Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content)
        {
            return _client.PostAsync(requestUri, content);
        }

        public AuthenticationHeaderValue DefaultAuthorizationHeader { get => _client.DefaultRequestHeaders.Authorization; set => _client.DefaultRequestHeaders.Authorization = value;}
    }
}
