/*
 * Holds the design advice section of a result.
 */
namespace Brivodex.AddIn.Core.Framework.Api.Dtos;

public class DesignAdviceDto
{
    public List<string> AddressedIssues { get; set; } = [];
    public string? FileUrl { get; set; }
}
