/*
 * Fetches the analysis profiles available to the user and maps them to the model. A 401 response
 * is returned as an expired-token value. Otherwise the body is deserialized and either converted
 * through ToModel or returned as a JSON failure.
 */
using System.Net;
using Microsoft.IdentityModel.Tokens;
using OneOf;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Model.AnalysisProfile;

namespace Brivodex.AddIn.Core.Framework.Api
{
    public class AnalysisProfileApi(
        IHttpService httpService,
        IAppSettings settings,
        IJsonConverter jsonConverter)
    {
        private readonly string _baseApi = settings.BrivodexApiUrl;

        public async Task<OneOf<UserAnalysisProfileInfo, JsonConversionFailed, SecurityTokenExpiredException>>
            GetAnalysisProfileInfo()
        {
            // Targets the v4 analysis-profile-info endpoint under the configured base URL.
            var uriBuilder = new UriBuilder(_baseApi).AddPathSegment("v4", "analysis-profile-info");

            var result = await httpService.GetAsync(uriBuilder.Uri);
            // Checked before the body is read, so an unauthorized response never reaches
            // deserialization.
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new SecurityTokenExpiredException();
            }

            var resultJsonString = await result.Content.ReadAsStringAsync();
            var maybeAnalysisProfileInfoDto =
                jsonConverter.Deserialize<UserAnalysisProfileInfoDto>(resultJsonString);

            return
                maybeAnalysisProfileInfoDto.Match<OneOf<UserAnalysisProfileInfo, JsonConversionFailed,
                    SecurityTokenExpiredException>>(analysisProfileInfoDto => analysisProfileInfoDto.ToModel(),
                    jsonConversionFailed => jsonConversionFailed);
        }
    }
}
