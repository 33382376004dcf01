/*
 * Talks to the Brivodex HTTP API. PostAnalysis uploads a part file as multipart form data and
 * PostOptimization requests optimization of a part id; both return the Location header of the
 * accepted request. PollAnalysis and PollOptimization GET such a location once per second through
 * a Polly result policy until the returned AnalysisDto stops being pending. When retries run out,
 * they wrap the last still-pending DTO in TimedOutAnalysis. Results come back as OneOf unions, so
 * an expired token is returned as a value, while other non-success statuses surface as exceptions
 * from EnsureSuccessStatusCode.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using OneOf;
using Brivodex.AddIn.Core.Config;
using Brivodex.AddIn.Core.Extensions;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Models.Analysis;
using Brivodex.AddIn.Core.Properties;
using Polly;

namespace Brivodex.AddIn.Core.ServiceCommunication
{
    public class AnalysisApi : IAnalysisApi
    {
        private const int POLL_ANALYSIS_RETRY_COUNT = 30; // 30 retries, each second => wait timeout 30 seconds
        private const int POLLING_INTERVAL_SECONDS = 1;
        private const int POLL_OPTIMIZATION_RETRY_COUNT = 60; // 60 retries, each second => wait timeout 60 seconds

        private readonly IHttpService _httpService;
        private readonly IAppSettings _settings;

        private readonly string _baseApi;

        public AnalysisApi(IHttpService httpService, IAppSettings settings)
        {
            _httpService = httpService;
            _settings = settings;

            _baseApi = settings.BrivodexApiUrl;
        }

        public async Task<OneOf<AnalysisDto, SecurityTokenExpiredException, TimedOutAnalysis>> PollAnalysis(Uri analysisResultLocation)
        {
            // Retry policy in case of pending result
            try
            {
                // Polly makes one initial call plus up to POLL_ANALYSIS_RETRY_COUNT retries while
                // State is Pending, then hands back the last result instead of throwing;
                // exceptions from GetAnalysis are not handled by this policy and pass straight
                // through.
                var response = await Policy.HandleResult<AnalysisDto>(r => r.State == ResultState.Pending)
                    .WaitAndRetryAsync(POLL_ANALYSIS_RETRY_COUNT, _ => TimeSpan.FromSeconds(POLLING_INTERVAL_SECONDS))
                    .ExecuteAsync(() => GetAnalysis(analysisResultLocation));

                // A result still Pending after all retries becomes TimedOutAnalysis, which keeps
                // the last DTO so the caller can inspect it.
                return response.State == ResultState.Pending
                    ? (OneOf<AnalysisDto, SecurityTokenExpiredException, TimedOutAnalysis>)new TimedOutAnalysis()
                    {
                        AnalysisDto = response,
                    }
                    : response;
            }
            catch (SecurityTokenExpiredException exception)
            {
                return exception;
            }
        }

        /// <summary>
        /// Shared by both poll methods: a non-success status throws before the body is read, so the
        /// retry predicates only ever see deserialized DTOs.
        /// </summary>
        private async Task<AnalysisDto> GetAnalysis(Uri analysisUri)
        {
            var result = await _httpService.GetAsync(analysisUri);
            result.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<AnalysisDto>(result.Content.ReadAsStringAsync().Result);
        }
        
        public async Task<OneOf<AnalysisDto, SecurityTokenExpiredException, TimedOutAnalysis>> PollOptimization(
            Uri optimizationResultLocation)
        {
            try
            {
                // Same scheme as PollAnalysis, but the pending test looks at the nested
                // optimization status, so the overall analysis State is not consulted here.
                var response = await Policy.HandleResult<AnalysisDto>(r =>
                        r.Result.OptimizationResult.Status == OptimizationResultState.Pending)
                    .WaitAndRetryAsync(POLL_OPTIMIZATION_RETRY_COUNT,
                        _ => TimeSpan.FromSeconds(POLLING_INTERVAL_SECONDS))
                    .ExecuteAsync(() => GetAnalysis(optimizationResultLocation));
                
                return response.Result.OptimizationResult.Status == OptimizationResultState.Pending
                    ? (OneOf<AnalysisDto, SecurityTokenExpiredException, TimedOutAnalysis>)new TimedOutAnalysis()
                    {
                        AnalysisDto = response,
                    }
                    : response;
            }
            catch (SecurityTokenExpiredException exception)
            {
                return exception;
            }
        }

        public OneOf<Uri, SecurityTokenExpiredException> PostAnalysis(
            Stream stream,
            string fileName,
            string material,
            int batchSize)
        {
            var postAnalysisUri = new UriBuilder(_baseApi)
                .AddPathSegment("v3", "analysis")
                .Uri;

            var fileContent = new MultipartFormDataContent
            {
                { new StringContent(material), "material" },
                { new StringContent(batchSize.ToString()), "batch_size" },
                { new StreamContent(stream), "file", fileName },
            };

            var result = _httpService.PostAsync(postAnalysisUri, fileContent).Result;
            // Unauthorized is returned as a SecurityTokenExpiredException value; any other
            // non-success status throws on the next line.
            if (result.IsUnauthorizedStatusCode())
            {
                return new SecurityTokenExpiredException();
            }

            result.EnsureSuccessStatusCode();
            // Location header of the response, which is null when the server sends none.
            return result.Headers.Location;
        }

        public OneOf<Uri, SecurityTokenExpiredException> PostOptimization(string partId)
        {
            var postOptimizationUri = new UriBuilder(_baseApi)
                .AddPathSegment("v3", "analysis", partId, "optimize")
                .Uri;

            // The optimize request carries an empty string body; only the part id in the path
            // identifies what to optimize.
            var result = _httpService.PostAsync(postOptimizationUri, new StringContent("")).Result;

            if (result.IsUnauthorizedStatusCode())
            {
                return new SecurityTokenExpiredException();
            }

            result.EnsureSuccessStatusCode();
            return result.Headers.Location;
        }
    }

    public class TimedOutAnalysis
    {
        public AnalysisDto AnalysisDto { get; set; }
    }
}
