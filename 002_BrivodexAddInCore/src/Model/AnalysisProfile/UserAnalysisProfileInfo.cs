/*
 * Positional record pairing a user ID with a list of analysis profile infos.
 */
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Model.AnalysisProfile
{
    public record UserAnalysisProfileInfo(string UserId, List<AnalysisProfileInfo> ProfileInfos);
}
