/*
 * Turns an AnalysisDto from the service into the Feedback view model shown to the user.
 * BuildFeedbackModel first sets feasibility and optimization icons from the result type, potential
 * and issue count, then branches on the result type. Sheet metal parts get material, costs,
 * warnings, potential and suggestions filled in by a fixed sequence of helpers; non-sheet-metal
 * parts get unavailable texts plus aspect warnings; any other type gets only a general error. Each
 * helper mutates and returns the same Feedback instance, and display strings come from the
 * Resources tables under keys composed from issue names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivodex.AddIn.Core.Models.Analysis;
using Brivodex.AddIn.Core.Models.Analysis.Feedback;
using static Brivodex.AddIn.Core.Models.Analysis.Result;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Util;

namespace Brivodex.AddIn.Core.Services;

public static class FeedbackFactory
{
    public static Feedback BuildFeedbackModel(AnalysisDto dto)
    {
        Feedback feedback = new();
        // With no Result the caller gets a default Feedback with no icons or texts set.
        if (dto.Result != null)
        {
            feedback = SetIcons(feedback, dto.Result);
            switch (dto.Result.Type)
            {
                case ResultType.SheetMetal:
                    feedback = CreateAnalysisData(feedback, dto);
                    feedback = CreateCostCalculation(feedback, dto);
                    feedback = CreateWarningsAndSuggestions(feedback, dto.Result);
                    // CreateOptimizationPotential must run before CreateOptimizationResult: the
                    // former sets IsAutomaticallyOptimizable from the potential, and the latter
                    // may clear it again for an Error or Success status.
                    feedback = CreateOptimizationPotential(feedback, dto.Result);
                    feedback = CreateOptimizationResult(feedback, dto.Result);
                    break;
                case ResultType.NonSheetMetal:
                    feedback.Optimization.PotentialText = Resources.Analysis_Unavailable;
                    feedback.GeneralError = Resources.Analysis_PartTypeError;
                    feedback.Feasibility.WarningsText = Resources.Analysis_Unavailable;
                    // The title key is built from the result type name passed through ToSnakeCase;
                    // a missing resource yields the key text itself via GetResourceString.
                    feedback.Feasibility.WarningsTitle = GetResourceString("Error_" + dto.Result.Type.ToString().ToSnakeCase() + "_title");
                    feedback = CreateAspects(feedback, dto.Result.Issues);
                    break;
                case ResultType.Assembly:
                // Assembly, Error and any unlisted type get only a general error message, though
                // SetIcons has already run for them.
                case ResultType.Error:
                default:
                    feedback.GeneralError = Resources.Analysis_ResultUnavailableError;
                    break;
            }
        }

        return feedback;
    }

    private static Feedback CreateAnalysisData(Feedback feedback, AnalysisDto dto)
    {
        var material = dto.Material;
        if (material is not null)
        {
            feedback.AnalysisData.Values.Add(new AnalysisDataValue(Resources.AnalysisDataValue_Title_Material, material, null));
        }

        return feedback;
    }

    private static Feedback CreateCostCalculation(Feedback feedback, AnalysisDto dto)
    {
        feedback.CostCalculation = dto.Result.CostCalculationDto.ToCostCalculation();
        feedback.BatchSize = dto.BatchSize;
        return feedback;
    }

    private static Feedback CreateOptimizationResult(Feedback feedback, Result result)
    {
        // An Error status adds no suggestions and leaves the part marked as not automatically
        // optimizable.
        if (result.OptimizationResult.Status == OptimizationResultState.Error)
        {
            feedback.Optimization.Error = Resources.Optimization_PartNotOptimizable;
            feedback.Optimization.IsAutomaticallyOptimizable = false;
            return feedback;
        }

        var baseCosts = result.OptimizationResult.Original.Costs.Total;
        var suggestionCount = 0;
        // Suggestion objects from the result are mutated in place and then added. The saving is
        // the percentage below the original total, rounded with Math.Round's default to-even rule:
        // original 200 and suggestion 150 give 100 - 75 = 25. Titles are numbered from 1.
        foreach (var suggestion in result.OptimizationResult.Suggestions)
        {
            suggestionCount += 1;
            suggestion.CostSaving = string.Format(Resources.Optimization_SuggestionCostSaving,
                Math.Round(((100 - (suggestion.Costs.Total / baseCosts) * 100))));
            suggestion.Title = string.Format(Resources.Optimization_SuggestionTitle, suggestionCount);
            feedback.Optimization.Suggestions.Add(suggestion);
        }

        // After a successful optimization, the flag set by CreateOptimizationPotential is cleared,
        // while the suggestions stay listed.
        if (result.OptimizationResult.Status == OptimizationResultState.Success)
        {
            feedback.Optimization.IsAutomaticallyOptimizable = false;
        }

        return feedback;
    }

    private static Feedback CreateAspects(Feedback feedback, List<Models.Issue> resultIssues)
    {
        foreach (var issue in resultIssues)
        {
            // Unlike the sheet metal warnings, these lookups go directly to ResourceManager, so an
            // unknown aspect name yields null texts rather than the key.
            var description = Resources.ResourceManager.GetString("Aspect_" + issue.Name + "_description");
            var explanation = Resources.ResourceManager.GetString("Aspect_" + issue.Name + "_explanation");

            feedback.Feasibility.Warnings.Add(new Warning { Description = description, Explanation = explanation });
        }

        return feedback;
    }


    private static Feedback CreateOptimizationPotential(Feedback feedback, Result result)
    {
        // A null result or unknown potential falls to the default branch and counts as not
        // optimizable; only the high potential case sets a text color.
        switch (result?.Potential)
        {
            case OptimizationPotential.HighlyOptimizable:
                feedback.Optimization.PotentialText = Resources.Optimization_HighPotential;
                feedback.Optimization.PotentialTextColor = "#39B4D0";
                feedback.Optimization.PotentialExplanation = Resources.Optimization_HighPotentialExplanation;
                feedback.Optimization.IsAutomaticallyOptimizable = true;
                break;
            case OptimizationPotential.Optimizable:
                feedback.Optimization.PotentialText = Resources.Optimization_LowPotential;
                feedback.Optimization.PotentialExplanation = Resources.Optimization_LowPotentialExplanation;
                feedback.Optimization.IsAutomaticallyOptimizable = true;
                break;
            case OptimizationPotential.NotOptimizable:
            default:
                feedback.Optimization.PotentialText = Resources.Optimization_NoPotential;
                feedback.Optimization.PotentialExplanation = Resources.Optimization_NoPotentialExplanation;
                feedback.Optimization.IsAutomaticallyOptimizable = false;
                break;
        }

        return feedback;
    }

    private static Feedback CreateWarningsAndSuggestions(Feedback feedback, Result result)
    {
        // The result counts as freemium when any issue name contains the keyword from
        // ConstantResources.
        feedback.IsFreemiumResult = result.Issues.Any(i => i.Name.Contains(ConstantResources.Brivodex_ObfuscatedResultKeyword));
        foreach (var issue in result.Issues)
        {
            var description = GetResourceString("Issue_" + issue.Name + "_description");
            var explanation = GetResourceString("Issue_" + issue.Name + "_explanation");

            feedback.Feasibility.Warnings.Add(new Warning { Description = description, Explanation = explanation });
        }

        if (result.DesignAdvice != null)
        {
            // Addressed issue keys are turned into their issue descriptions and joined with commas
            // into one sentence.
            feedback.Feasibility.DesignAdviceDescription = string.Format(
                Resources.Feasibility_DesignAdviceAddressedIssues,
                string.Join(", ", result.DesignAdvice.AddressedIssues.Select(addressedIssueKey =>
                    GetResourceString("Issue_" + addressedIssueKey + "_description"))));
        }

        // Picks none, singular or plural wording: three issues give the multiple-warnings format
        // filled with 3.
        feedback.Feasibility.WarningsText = result.Issues.Count switch
        {
            0 => Resources.Feasibility_NoWarnings,
            1 => Resources.Feasibility_OneWarning,
            _ => string.Format(Resources.Feasibility_MultipleWarnings, result.Issues.Count)
        };

        return feedback;
    }

    private static string GetResourceString(string key)
    {
        // Falls back to the key itself, so a missing translation shows the raw key instead of
        // null.
        return Resources.ResourceManager.GetString(key) ?? key;
    }

    private static string GetBase64ImageString(byte[] imageBytes)
    {
        return Convert.ToBase64String(imageBytes);
    }

    private static Feedback SetIcons(Feedback feedback, Result? result)
    {
        var optimizationIconResourcePath = "Brivodex.AddIn.Core.Properties.img.optimization_grey.png";
        var feasibilityIconResourcePath = "Brivodex.AddIn.Core.Properties.img.feasibility_grey.png";

        // Error results get red icons; non-sheet-metal results keep both grey icons; all other
        // types, Assembly included, are coloured by potential and issue count.
        if (result?.Type == ResultType.Error)
        {
            optimizationIconResourcePath = "Brivodex.AddIn.Core.Properties.img.optimization_red.png";
            feasibilityIconResourcePath = "Brivodex.AddIn.Core.Properties.img.feasibility_red.png";
        }
        else if (result?.Type != ResultType.NonSheetMetal)
        {
            // Both optimizable levels get a blue icon plus a pill image for the potential;
            // NotOptimizable gets green without a pill; a null potential keeps the grey icon.
            switch (result?.Potential)
            {
                case OptimizationPotential.HighlyOptimizable:
                    optimizationIconResourcePath = "Brivodex.AddIn.Core.Properties.img.optimization_blue.png";
                    feedback.Optimization.PotentialIcon =
                        ResourceReader.ReadFromBitmapResource("Brivodex.AddIn.Core.Properties.img.optimization_high_potential_pill.png");
                    break;
                case OptimizationPotential.Optimizable:
                    optimizationIconResourcePath = "Brivodex.AddIn.Core.Properties.img.optimization_blue.png";
                    feedback.Optimization.PotentialIcon =
                        ResourceReader.ReadFromBitmapResource("Brivodex.AddIn.Core.Properties.img.optimization_potential_pill.png");
                    break;
                case OptimizationPotential.NotOptimizable:
                    optimizationIconResourcePath = "Brivodex.AddIn.Core.Properties.img.optimization_green.png";
                    break;
            }

            // Orange when at least one issue is reported, green otherwise, including when result
            // is null.
            feasibilityIconResourcePath = result?.Issues.Count > 0
                ? "Brivodex.AddIn.Core.Properties.img.feasibility_orange.png"
                : "Brivodex.AddIn.Core.Properties.img.feasibility_green.png";
        }

        feedback.Optimization.Icon = ResourceReader.ReadFromBitmapResource(optimizationIconResourcePath);
        // Each icon is kept both as raw bytes and as a Base64 string of the same bytes.
        feedback.Optimization.Base64Icon = GetBase64ImageString(feedback.Optimization.Icon);

        feedback.Feasibility.Icon = ResourceReader.ReadFromBitmapResource(feasibilityIconResourcePath);
        feedback.Feasibility.Base64Icon = GetBase64ImageString(feedback.Feasibility.Icon);

        return feedback;
    }
}
