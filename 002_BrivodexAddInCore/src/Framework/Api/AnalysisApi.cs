/*
 * Uploads a part file for analysis and polls a result URI until the service stops reporting it as
 * pending. PostAnalysis sends a multipart form and returns the Location header. PollAnalysis and
 * PollOptimization then call GetAnalysis on a result URI through a Polly retry policy. They differ
 * only in which pending flag they wait on and how many retries they allow. Outcomes are returned
 * as OneOf cases: the parsed result with its raw result JSON, an expired login, a timeout, or a
 * JSON failure.
 */
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.Tokens;
using OneOf;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Json;
using Polly;

namespace Brivodex.AddIn.Core.Framework.Api
{
    /// <summary>
    /// Talks to the analysis endpoints of the service at BrivodexApiUrl; expired logins come back
    /// as SecurityTokenExpiredException values rather than thrown exceptions.
    /// </summary>
    public class AnalysisApi(
        IHttpService httpService,
        IAppSettings settings,
        IJsonConverter jsonConverter) : IAnalysisApi
    {
        /// <summary>
        /// Counts retries after the first request, so polling makes up to 31 GETs one second apart,
        /// about 30 seconds of waiting before the analysis counts as timed out.
        /// </summary>
        private const int POLL_ANALYSIS_RETRY_COUNT = 30;
        private const int POLLING_INTERVAL_SECONDS = 1;
        /// <summary>
        /// Optimization gets twice as long: up to 61 requests and about 60 seconds of waiting.
        /// </summary>
        private const int POLL_OPTIMIZATION_RETRY_COUNT = 60;

        /// <summary>
        /// Read once at construction, so each request from this instance uses that same base URL.
        /// </summary>
        private readonly string _baseApi = settings.BrivodexApiUrl;

        public async Task<OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed>> PollAnalysis(Uri analysisResultLocation)
        {
            try
            {
                // The policy reacts to results, not exceptions. It reruns GetAnalysis while
                // AnalysisIsPending holds, and once the retries run out it returns the last result
                // instead of throwing. An exception from EnsureSuccessStatusCode therefore escapes
                // at once and is not retried.
                var maybeValidAnalysisApiResult = await Policy
                    .HandleResult<OneOf<AnalysisDtoWithRaw, JsonConversionFailed>>(AnalysisIsPending)
                    .WaitAndRetryAsync(POLL_ANALYSIS_RETRY_COUNT, _ => TimeSpan.FromSeconds(POLLING_INTERVAL_SECONDS))
                    .ExecuteAsync(() => GetAnalysis(analysisResultLocation));

                // A JSON failure never counts as pending, so it ends polling on the first such
                // response and is returned as is.
                if (!maybeValidAnalysisApiResult.IsValid())
                {
                    return maybeValidAnalysisApiResult.AsJsonConversionFailed();
                }

                var validAnalysisResult = maybeValidAnalysisApiResult.AsAnalysisApiResult();

                // Still pending here means every retry was spent. For example, 31 responses that
                // all have state pending yield a TimedOutAnalysis that carries the last DTO.
                if (validAnalysisResult.analysisDto.State == ResultState.Pending)
                {
                    return new TimedOutAnalysis(validAnalysisResult.analysisDto);
                }

                return validAnalysisResult;
            }
            catch (SecurityTokenExpiredException ex)
            {
                // Turns an expired-token exception raised while polling into a return value, so
                // callers handle it like the other outcomes.
                return ex;
            }
        }

        /// <summary>
        /// Retry predicate: only a parsed result whose top-level state is Pending triggers another
        /// request.
        /// </summary>
        private bool AnalysisIsPending(OneOf<AnalysisDtoWithRaw, JsonConversionFailed> r) =>
            r.IsT0 && r.AsT0.analysisDto.State == ResultState.Pending;

        /// <summary>
        /// Maps a parsed result to TimedOutAnalysis when its optimization status is still Pending,
        /// otherwise passes it through unchanged.
        /// </summary>
        private static OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed> TimedOutOrSuccessfulAnalysis(
            AnalysisDtoWithRaw validAnalysisResult)
        {
            // Runs after optimization polling, so Pending at this point means the 60 retries ran
            // out.
            return validAnalysisResult.analysisDto.Result.OptimizationResult.Status == OptimizationResultState.Pending
                ? new TimedOutAnalysis(validAnalysisResult.analysisDto)
                : validAnalysisResult;
        }

        private async Task<OneOf<AnalysisDtoWithRaw, JsonConversionFailed>> GetAnalysis(Uri analysisUri)
        {
            // This method has no unauthorized check; EnsureSuccessStatusCode throws for every
            // non-success status.
            var response = await httpService.GetAsync(analysisUri);
            response.EnsureSuccessStatusCode();
            var resultJsonString = response.Content.ReadAsStringAsync().Result;
            // Keeps the result object re-serialized as a JSON string alongside the typed DTO. It
            // is null when the body has no result key.
            var rawResult = JsonNode.Parse(resultJsonString)!["result"]?.ToJsonString();
            // The whole body is deserialized into AnalysisDto, and a conversion failure comes back
            // as the second case, which is passed through unchanged.
            var maybeAnalysisDto = jsonConverter.Deserialize<AnalysisDto>(resultJsonString);
            return maybeAnalysisDto.Match<OneOf<AnalysisDtoWithRaw, JsonConversionFailed>>(
                analysisDto => new AnalysisDtoWithRaw(analysisDto, rawResult),
                jsonConversionFailed => jsonConversionFailed);
        }


        public async Task<OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed>> PollOptimization(Uri optimizationResultLocation)
        {
            try
            {
                // Same polling as PollAnalysis, but it waits on the optimization status inside the
                // result and allows 60 retries.
                var maybeValidAnalysisApiResult = await Policy
                    .HandleResult<OneOf<AnalysisDtoWithRaw, JsonConversionFailed>>(OptimizationIsPending)
                    .WaitAndRetryAsync(POLL_OPTIMIZATION_RETRY_COUNT, _ => TimeSpan.FromSeconds(POLLING_INTERVAL_SECONDS))
                    .ExecuteAsync(() => GetAnalysis(optimizationResultLocation));

                // A parsed result goes through TimedOutOrSuccessfulAnalysis, and a JSON failure is
                // returned unchanged.
                return maybeValidAnalysisApiResult.Match<OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed>>(
                    TimedOutOrSuccessfulAnalysis,
                    validationFailed => validationFailed);
            }
            catch (SecurityTokenExpiredException ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Checks IsValid first, because reading the DTO out of a JSON failure case would throw.
        /// </summary>
        private bool OptimizationIsPending(OneOf<AnalysisDtoWithRaw, JsonConversionFailed> maybeValidAnalysisApiResult) =>
            maybeValidAnalysisApiResult.IsValid() && maybeValidAnalysisApiResult.AsAnalysisApiResult().analysisDto.Result.OptimizationResult.Status == OptimizationResultState.Pending;


        public OneOf<Uri, SecurityTokenExpiredException> PostAnalysis(Stream stream, string fileName, string material, int batchSize, string analysisProfileId)
        {
            var uriBuilder = new UriBuilder(_baseApi).AddPathSegment("v3", "analysis");

            // The part file goes in the file field under fileName, and batchSize is sent as text.
            var formData = new MultipartFormDataContent
            {
                { new StringContent(material), "material" },
                { new StringContent(batchSize.ToString()), "batch_size" },
                { new StringContent(analysisProfileId), "profile_id" },
                { new StreamContent(stream), "file", fileName }
            };

            // Blocks on the POST. When IsUnauthorizedStatusCode matches, an expired-token value is
            // returned; any other non-success status throws.
            var response = httpService.PostAsync(uriBuilder.Uri, formData).Result;
            if (response.IsUnauthorizedStatusCode())
            {
                return new SecurityTokenExpiredException();
            }

            response.EnsureSuccessStatusCode();

            // This header is the result location that is polled later, and the ! asserts that the
            // service sets it.
            return response.Headers.Location!;
        }

    }

    /// <summary>
    /// Pairs the typed DTO with the raw JSON text of its result object.
    /// </summary>
    public record AnalysisDtoWithRaw(AnalysisDto analysisDto, string rawResult);

    /// <summary>
    /// Helpers over the GetAnalysis outcome. The As methods expect the matching case, and OneOf
    /// throws on the wrong one.
    /// </summary>
    public static class Extensions
    {
        public static bool IsValid(this OneOf<AnalysisDtoWithRaw, JsonConversionFailed> maybeValidAnalysisApiResult) =>
            maybeValidAnalysisApiResult.IsT0;

        public static JsonConversionFailed AsJsonConversionFailed(this OneOf<AnalysisDtoWithRaw, JsonConversionFailed> maybeValidAnalysisApiResult) =>
            maybeValidAnalysisApiResult.AsT1;

        public static AnalysisDtoWithRaw AsAnalysisApiResult(this OneOf<AnalysisDtoWithRaw, JsonConversionFailed> maybeValidAnalysisApiResult) =>
            maybeValidAnalysisApiResult.AsT0;
    }
}
