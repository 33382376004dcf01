/*
 * Parses the user's profile list and maps each entry to the model.
 */
using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Model.AnalysisProfile;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class UserAnalysisProfileInfoDto
    {
        /// <summary>
        /// Both keys must be present in the JSON.
        /// </summary>
        [JsonRequired] public string UserId { get; set; }

        [JsonRequired] public List<AnalysisProfileInfoDto> Profiles { get; set; }
    }

    public static class UserAnalysisProfileInfoDtoExtensions
    {
        public static UserAnalysisProfileInfo ToModel(this UserAnalysisProfileInfoDto dto)
        {
            // JsonRequired only demands the key, so an explicit null list counts as no profiles.
            return new UserAnalysisProfileInfo(dto.UserId,
                (dto.Profiles ?? new List<AnalysisProfileInfoDto>()).Select(infoDto => infoDto.ToModel()).ToList());
        }
    }
}
