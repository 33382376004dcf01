using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Model.AnalysisProfile;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class UserAnalysisProfileInfoDto
    {
        [JsonRequired] public string UserId { get; set; }

        [JsonRequired] public List<AnalysisProfileInfoDto> Profiles { get; set; }
    }

    public static class UserAnalysisProfileInfoDtoExtensions
    {
        public static UserAnalysisProfileInfo ToModel(this UserAnalysisProfileInfoDto dto)
        {
            // A null profile list cannot reach this point, because JsonRequired rejects it during
            // deserialization.
            return new UserAnalysisProfileInfo(dto.UserId,
                dto.Profiles.Select(infoDto => infoDto.ToModel()).ToList());
        }
    }
}
