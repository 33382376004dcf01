/*
 * Holds one reported issue with its preview link.
 */
namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class IssueDto
    {
        public string Name { get; set; } = "";
        public string PreviewUrl { get; set; } = "";
    }
}
