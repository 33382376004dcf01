/*
 * Typed form of one analysis response. Its required fields make deserialization fail when they are
 * absent, and Result is optional.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Framework.Json;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos;

public class AnalysisDto
{
    [JsonRequired] public string Id { get; set; }

    [JsonRequired]
    [JsonConverter(typeof(SnakeCaseJsonStringEnumConverter))]
    public ResultState State { get; set; }

    [JsonRequired] public string Material { get; set; }

    [JsonRequired] public int BatchSize { get; set; }

    [JsonRequired] public string FileName { get; set; }

    public ResultDto? Result { get; set; }

    public override string ToString()
    {
        // Uses default serializer options, so property names come out as in C#, not snake case as
        // in ResultDto.ToString.
        return JsonSerializer.Serialize(this, new JsonSerializerOptions
        {
            WriteIndented = true
        });
    }
}
