/*
 * Copies API DTO results into an Analysis, each method filling one section: data values, costs and
 * batch size, export, optimization suggestions, and feasibility warnings with design advice.
 * User-facing text comes from localized resources. Issue and aspect names from the API become
 * resource keys such as Issue_<name>_description. Lists are appended rather than replaced, so
 * calling a method twice adds duplicate entries.
 */
using System;
using System.Linq;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Models.Analysis;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    public static class AnalysisExtensions
    {
        public static void AddAnalysisData(this Analysis analysis, AnalysisDto dto)
        {
            // Only a present material becomes a value, and it gets an empty description.
            if (dto.Material != null)
            {
                analysis.AnalysisData.Values.Add(new AnalysisDataValue(Resources.AnalysisDataValue_Title_Material, dto.Material, ""));
            }
        }

        public static void AddCostCalculation(this Analysis analysis, AnalysisDto dto)
        {
            // Replaces the whole cost object and reads dto.Result, so the DTO must carry a result.
            analysis.CostCalculation = dto.Result.CostCalculation.ToCostCalculation();
            analysis.BatchSize = dto.BatchSize;
        }

        public static void AddExport(this Analysis analysis, AnalysisDtoWithRaw apiResult)
        {
            // Content is the unparsed API response text, while the file name comes from the parsed
            // DTO.
            analysis.Export.Content = apiResult.rawResult;
            analysis.Export.FileName = apiResult.analysisDto.FileName;
        }

        public static void AddOptimizationResult(this Analysis analysis, ResultDto result)
        {
            analysis.Optimization.State = result.OptimizationResult.Status;
            // Every saving percentage below is measured against this cost of the original design.
            var originalCosts = result.OptimizationResult.Original.CostCalculation.TotalCosts;
            var counter = 0;
            foreach (var suggestionDto in result.OptimizationResult.Suggestions)
            {
                var suggestion = suggestionDto.ToModel();
                counter++;
                // With original 200 and suggestion 150: 150/200*100 = 75 and 100-75 = 25, so a 25
                // percent saving. A dearer suggestion at 220 gives -10. Math.Round rounds halves
                // to even, so 12.5 becomes 12.
                suggestion.CostSaving = string.Format(Resources.Optimization_SuggestionCostSaving, Math.Round((100 - ((suggestionDto.CostCalculation.TotalCosts / originalCosts) * 100))));
                // Titles are numbered from 1 in the order the API returned the suggestions.
                suggestion.Title = string.Format(Resources.Optimization_SuggestionTitle, counter);
                analysis.Optimization.Suggestions.Add(suggestion);
            }
        }

        /// <summary>
        /// Looks keys up directly rather than through GetResourceString, so an aspect with no
        /// resource entry gets null text instead of its key.
        /// </summary>
        public static void AddAspects(this Analysis analysis, List<IssueDto> resultIssues)
        {
            foreach (var issue in resultIssues)
            {
                var description = Resources.ResourceManager.GetString("Aspect_" + issue.Name + "_description");
                var explanation = Resources.ResourceManager.GetString("Aspect_" + issue.Name + "_explanation");
                analysis.Feasibility.Warnings.Add(new Warning()
                {
                    Description = description,
                    Explanation = explanation
                    
                });
            }
        }

        public static void AddWarningsAndSuggestions(this Analysis analysis, ResultDto result)
        {
            if (result.Issues != null)
            {
                analysis.IsObfuscatedAnalysis = result.Issues.Any(i => i.Name.Contains(ConstantResources.Brivodex_ObfuscatedResultKeyword));
                foreach (var issue in result.Issues)
                {
                    var description = GetResourceString("Issue_" + issue.Name + "_description");
                    var explanation = GetResourceString("Issue_" + issue.Name + "_explanation");
                    analysis.Feasibility.Warnings.Add(new Warning() {
                        Description = description,
                        Explanation = explanation
                    });
                }
                // Chooses the summary by issue count: 0 and 1 have their own texts, and 3 issues
                // give the multiple-warnings text formatted with 3.
                analysis.Feasibility.WarningsText = result.Issues.Count switch
                {
                    0 => Resources.Feasibility_NoWarnings,
                    1 => Resources.Feasibility_OneWarning,
                    _ => string.Format(Resources.Feasibility_MultipleWarnings, result.Issues.Count)
                };
            }
            if (result.DesignAdvice != null)
            {
                // Each addressed issue key is shown through its Issue_ description resource, and
                // the results are joined with ", ".
                analysis.Feasibility.DesignAdviceDescription =
                    string.Format(Resources.Feasibility_DesignAdviceAddressedIssues,
                        string.Join(", ", result.DesignAdvice.AddressedIssues.Select(
                            addressedIssueKey => GetResourceString("Issue_" + addressedIssueKey + "_description"))));
            }
        }

        private static string GetResourceString(string key)
        {
            // Falls back to the key itself, so a missing translation shows the raw key instead of
            // nothing.
            return Properties.Resources.ResourceManager.GetString(key) ?? key;
        }
    }
}
