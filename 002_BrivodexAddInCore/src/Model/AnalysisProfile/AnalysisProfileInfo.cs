/*
 * Immutable record pairing a profile name with its identifier, compared by value.
 */
namespace Brivodex.AddIn.Core.Model.AnalysisProfile
{
    public record AnalysisProfileInfo(string ProfileName, string ProfileId);
}
