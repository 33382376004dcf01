namespace Brivodex.AddIn.Core.Framework.Api.Dtos;

public class DesignAdviceDto
{
    /// <summary>
    /// Get-only, so the deserializer fills it only when it populates existing collections;
    /// otherwise it stays empty.
    /// </summary>
    public List<string> AddressedIssues { get; } = [];
    public string? FileUrl { get; set; }
}
