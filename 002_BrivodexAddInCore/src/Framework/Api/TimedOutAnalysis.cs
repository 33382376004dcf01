/*
 * Wraps a single AnalysisDto in its own record type so it can be passed around as a distinct
 * value.
 */
using Brivodex.AddIn.Core.Framework.Api.Dtos;

namespace Brivodex.AddIn.Core.Framework.Api;

public record TimedOutAnalysis(AnalysisDto AnalysisDto);
