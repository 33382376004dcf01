/*
 * Wraps a single HttpClient per instance. Timeout and DefaultAuthorizationHeader write straight
 * through to the client, so a header set once is sent with every later request from that instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Brivodex.AddIn.Core.ServiceCommunication
{
    public class HttpService : IHttpService
    {
        private readonly HttpClient _client = new HttpClient();

        public TimeSpan Timeout
        {
            get => _client.Timeout;
            set => _client.Timeout = value;
        }

        /// <summary>
        /// Blocks on GetAsync through Result, so failures surface wrapped in an AggregateException
        /// rather than as the original exception.
        /// </summary>
        public HttpResponseMessage Get(Uri requestUri)
        {
            return GetAsync(requestUri).Result;
        }

        public Task<HttpResponseMessage> GetAsync(Uri requestUri)
        {
            return _client.GetAsync(requestUri);
        }

        public Task<System.IO.Stream> GetStreamAsync(Uri requestUri)
        {
            return _client.GetStreamAsync(requestUri);
        }

        public Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content)
        {
            return _client.PostAsync(requestUri, content);
        }

        public AuthenticationHeaderValue DefaultAuthorizationHeader
        {
            get => _client.DefaultRequestHeaders.Authorization;
            set => _client.DefaultRequestHeaders.Authorization = value;
        }
    }
}
