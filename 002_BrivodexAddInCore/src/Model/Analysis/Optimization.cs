/*
 * State of the optimization section: localized title, suggestion list, result status, and loading
 * and error flags.
 */
using System.Collections.Generic;
using Brivodex.AddIn.Core.Framework.Api.Dtos;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class Optimization
    {
        public string Title { get; set; } = Properties.Resources.Optimization_Title;
        public List<Suggestion> Suggestions { get; set; } = new List<Suggestion>();
        public OptimizationResultState State { get; set; }
        public bool HasError { get; set; }
        public bool OptimizationIsLoaded { get; set; }

        /// <summary>
        /// True only when the optimizer reported Success and returned no suggestions; any other
        /// status with an empty list does not qualify.
        /// </summary>
        public bool IsPerfectlyDesigned => State == OptimizationResultState.Success && Suggestions.Count == 0;
    }
}
