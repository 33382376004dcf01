/*
 * Parses one profile entry and converts it to the model.
 */
using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Model.AnalysisProfile;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class AnalysisProfileInfoDto
    {
        [JsonRequired] public string ProfileId { get; set; }

        [JsonRequired] public string ProfileName { get; set; }
    }

    public static class AnalysisProfileInfoDtoExtensions
    {
        public static AnalysisProfileInfo ToModel(this AnalysisProfileInfoDto dto)
        {
            // The model takes the name first and the id second.
            return new AnalysisProfileInfo(dto.ProfileName, dto.ProfileId);
        }
    }
}
