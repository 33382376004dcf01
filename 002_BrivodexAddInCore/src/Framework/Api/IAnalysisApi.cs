/*
 * Declares the analysis API calls. Both poll methods return a OneOf, so a caller must handle each
 * case: the analysis data, an expired token, a timeout or a failed JSON conversion.
 */
using Microsoft.IdentityModel.Tokens;
using OneOf;
using Brivodex.AddIn.Core.Framework.Json;

namespace Brivodex.AddIn.Core.Framework.Api
{
    public interface IAnalysisApi
    {
        Task<OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed>> PollAnalysis(Uri analysisResultLocation);
        Task<OneOf<AnalysisDtoWithRaw, SecurityTokenExpiredException, TimedOutAnalysis, JsonConversionFailed>> PollOptimization(Uri optimizationResultLocation);
        OneOf<Uri, SecurityTokenExpiredException> PostAnalysis(Stream stream, string fileName, string material, int batchSize, string analysisProfileId);
    }
}
