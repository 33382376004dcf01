/*
 * Keeps one Analysis per document id and drives it through the remote analysis API: it posts the
 * file, polls the returned location, then copies the result into the Analysis, downloading any
 * linked files into the temp folder. The public retry methods call the private workers at most
 * twice and ask the login service to refresh the token when a token expiry comes back.
 * Optimization polls the location stored by an earlier analysis of the same document, so analysis
 * must come first. State changes of every Analysis are forwarded through AnalyzingStateChanged.
 */
using Humanizer;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Model.Material;
using Brivodex.AddIn.Core.Properties;
using OneOf;
using OneOf.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConstantResources = Brivodex.AddIn.Core.Properties.ConstantResources;

namespace Brivodex.AddIn.Core.Service
{
    public class AnalysisService : IAnalysisService
    {
        private readonly IHttpService _httpService;
        private readonly ErrorContext _errorContext;
        private readonly ILoginService _loginService;
        private readonly IAnalysisApi _analysisApi;
        private readonly ILogger _logger;
        private readonly IFileReader _fileReader;
        private readonly IErrorTracker _errorTracker;
        /// <summary>
        /// This second HTTP service fetches only the direct file address in DownloadFile. The first
        /// one makes the request that answers with that address.
        /// </summary>
        private readonly IHttpService _unauthorizedHttpService;
        /// <summary>
        /// Entries are keyed by document id. They are created by GetOrCreateAnalysis, replaced by
        /// ResetAnalysis and removed only by DeleteAnalysis.
        /// </summary>
        private readonly Dictionary<string, Analysis> _analyses = new Dictionary<string, Analysis>();
        /// <summary>
        /// This counts total attempts, not extra ones. For example, a token expiry on attempt 0
        /// triggers a refresh and attempt 1. A second expiry ends the loop and returns a plain
        /// Error.
        /// </summary>
        private const int MAX_RETRIES = 2;

        public AnalysisService(IHttpService httpService, ErrorContext errorContext, IErrorTracker errorTracker, IHttpService unauthorizedHttpService, 
            ILoginService loginService, IAnalysisApi analysisApi, ILogger logger, IFileReader fileReader)
        {
            _httpService = httpService;
            _errorContext = errorContext;
            _errorTracker = errorTracker;
            _loginService = loginService;
            _analysisApi = analysisApi;
            _logger = logger;
            _fileReader = fileReader;
            _unauthorizedHttpService = unauthorizedHttpService;
        }

        public AnalysisState GetAnalysisState(string docId)
        {
            // An unknown id creates and registers a new Analysis, so asking about a new document
            // adds it.
            return GetOrCreateAnalysis(docId).AnalysisState;
        }

        public event EventHandler<AnalysisStateChangedEventArgs> AnalyzingStateChanged;

        public async Task<OneOf<Analysis, Error>> AnalyzeFileWithRetry(string tempFilePath, BrivodexMaterial material, int batchSize, string originalDocId, string analysisProfileId)
        {
            var analysis = GetOrCreateAnalysis(originalDocId);
            for (int attempt = 0; attempt < MAX_RETRIES; attempt++)
            {
                var analyzeFileResult = await AnalyzeFile(tempFilePath, material, batchSize, analysis, analysisProfileId);

                switch (analyzeFileResult.Value)
                {
                    case Success:
                        return analysis;
                    case SecurityTokenExpiredException _:
                        // The refresh result is not checked. The loop just tries again with
                        // whatever token the login service now holds.
                        _loginService.TryRefreshToken();
                        break;
                    case Error error:
                        return error;
                }
            }
            return new Error();
        }

        /// <summary>
        /// This returns Success even when polling timed out, and also when UpdateAnalysisResult
        /// failed inside its own catch. In those cases the Analysis carries Error state and a
        /// message, so callers must check AnalysisState and not rely on the return value alone.
        /// </summary>
        private async Task<OneOf<Success, SecurityTokenExpiredException, Error>> AnalyzeFile(string filepath, string material, int batchSize, Analysis analysis, string analysisProfileId)
        {
            analysis.AnalysisState = AnalysisState.Running;

            try
            {
                using (var fs = _fileReader.OpenRead(filepath))
                {
                    var postAnalysisResult = _analysisApi.PostAnalysis(fs, Path.GetFileName(filepath), material, batchSize, analysisProfileId);
                    // The post's second case is handed back unchanged as this method's result. The
                    // state is set to Finished, not Error.
                    if (postAnalysisResult.IsT1)
                    {
                        analysis.AnalysisState = AnalysisState.Finished;
                        return postAnalysisResult.AsT1;
                    }

                    // The location is kept on the Analysis so OptimizePart can later poll the same
                    // address.
                    analysis.Location = postAnalysisResult.AsT0;

                    // The shared ErrorContext records the last post address here, and the last
                    // analysis id in the success and timeout branches below.
                    _errorContext.LastAnalysisPostUri = analysis.Location.ToString();

                    var analysisApiResult = await _analysisApi.PollAnalysis(postAnalysisResult.AsT0);
                    return analysisApiResult.Match<OneOf<Success, SecurityTokenExpiredException, Error>>(
                        result =>
                        {
                            _errorContext.LastAnalysisId = result.analysisDto.Id;
                            UpdateAnalysisResult(result, analysis);
                            return new Success();
                        },
                        securityTokenExpired => {
                            // This branch mirrors the post branch, so the state becomes Finished
                            // before the retry loop refreshes the token.
                            analysis.AnalysisState = AnalysisState.Finished;
                            return securityTokenExpired;
                         },
                        timeout =>
                        {
                            _errorContext.LastAnalysisId = timeout.AnalysisDto.Id;
                            // A timeout counts as Success, so no retry happens. OnTimeout sets
                            // Error state with the not-analyzable message.
                            OnTimeout(Properties.Resources.Analysis_PartNotAnalyzable, analysis);
                            return new Success();
                        },
                        validationFailed =>
                        {
                            analysis.AnalysisState = AnalysisState.Error;
                            _logger.LogError("failed to validate analysis result:\n " + string.Join("\n",
                                        validationFailed.ConversionErrors.ToList().Select(error => error.ToString())));
                            return new Error();
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                // Exceptions from opening the file, posting or polling end up here. They are
                // logged and tracked, and never retried, because the result is Error.
                analysis.AnalysisState = AnalysisState.Error;
                analysis.ErrorMessage = Properties.Resources.Analysis_PartNotAnalyzable;
                _logger.LogError(string.Format(Properties.ConstantResources.LogMessage_SendingFileToAnalysisError, "\r\n" + ex.GetAllExceptionMessages()), MessageId.SendingModelToAnalysis);
                _errorTracker.Track(ex);
                return new Error();
            }
        }

        private void OnTimeout(string errorMessage, Analysis analysis)
        {
            analysis.AnalysisState = AnalysisState.Error;
            analysis.ErrorMessage = errorMessage;

            _logger.LogWarning(Properties.ConstantResources.LogMessage_TimeoutOccured, MessageId.TimeoutOccured);
        }
        
        /// <summary>
        /// Copies a polled result into the Analysis. Its own catch means download or mapping
        /// failures set Error state and a message while AnalyzeFile still reports Success.
        /// </summary>
        private void UpdateAnalysisResult(AnalysisDtoWithRaw dtoWithRaw, Analysis analysis)
        {
            AnalysisDto analysisDto = dtoWithRaw.analysisDto;
            try
            {
                analysis.AnalysisId = analysisDto.Id;
                // With state None only the id is stored, and AnalysisState stays Running as
                // AnalyzeFile set it.
                if (analysisDto.State == ResultState.None)
                {
                    return;
                }

                analysis.AnalysisState = AnalysisState.Finished;


                // A result without content still leaves the Analysis Finished, with no part type
                // or export.
                if (analysisDto.Result == null)
                {
                    return;
                }

                if (!string.IsNullOrWhiteSpace(analysisDto.Result.DesignAdvice?.FileUrl))
                {
                    analysis.RepairedFileLocalPath = DownloadTwoPartFile(new Uri(analysisDto.Result.DesignAdvice.FileUrl));
                }

                // A null issue list is treated as empty, and issues without a preview URL are
                // skipped.
                foreach (var issue in analysisDto.Result.Issues ?? new List<IssueDto>())
                {
                    if (!string.IsNullOrWhiteSpace(issue.PreviewUrl))
                    {
                        analysis.IssueFilesLocalPaths.Add(DownloadTwoPartFile(new Uri(issue.PreviewUrl)));
                    }
                }

                analysis.PartType = analysisDto.Result.Type;

                analysis.AddExport(dtoWithRaw);

                // Result types other than these two get only the part type and export.
                switch (analysisDto.Result.Type)
                {
                    case ResultType.SheetMetal:
                        analysis.AddAnalysisData(analysisDto);
                        analysis.AddCostCalculation(analysisDto);
                        analysis.AddWarningsAndSuggestions(analysisDto.Result);
                        break;
                    case ResultType.NonSheetMetal:
                        analysis.Feasibility.WarningsText = Properties.Resources.Analysis_Unavailable;
                        // Humanizer's Underscore turns the PascalCase enum name into lower snake
                        // case. For example, NonSheetMetal gives the key
                        // Error_non_sheet_metal_title.
                        analysis.Feasibility.WarningsTitle = GetResourceString($"Error_{analysisDto.Result.Type.ToString().Underscore()}_title");
                        analysis.AddAspects(analysisDto.Result.Issues ?? new List<IssueDto>());
                        break;
                }
            }
            catch(Exception ex)
            {
                analysis.AnalysisState = AnalysisState.Error;
                analysis.ErrorMessage = Properties.Resources.Analysis_PartNotAnalyzable;
                _logger.LogWarning(string.Format(Properties.ConstantResources.LogMessage_SendingFileToAnalysisError, "\r\n" + ex.GetAllExceptionMessages()), MessageId.SendingModelToAnalysis);
            }
        }

        private static string GetResourceString(string key)
        {
            // A missing resource falls back to the key itself, so the title shows the key text
            // instead of null.
            return Resources.ResourceManager.GetString(key) ?? key;
        }

        /// <summary>
        /// Downloads a file and return the local path.
        /// </summary>
        private string DownloadTwoPartFile(Uri fileGetUri)
        {
            // The first request goes through the main HTTP service and must succeed, or
            // EnsureSuccessStatusCode throws. Its Location header holds the direct address that
            // DownloadFile fetches.
            var fileDownloadResponse = _httpService.Get(fileGetUri);
            fileDownloadResponse.EnsureSuccessStatusCode();
            var directFilePath = fileDownloadResponse.Headers.Location;

            return DownloadFile(directFilePath);
        }
        private string DownloadFile(Uri fileUri)
        {
            // The file is named after the last path segment of the URI inside the system temp
            // folder. Two URLs that end in the same name share one local path, and the later
            // download replaces the earlier one.
            var localPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileUri.LocalPath));
            // The existing file is deleted because FileMode.CreateNew throws when the file already
            // exists.
            if (File.Exists(localPath))
            {
                File.Delete(localPath);
            }

            using (var response = _unauthorizedHttpService.GetStreamAsync(fileUri))
            {
                // write the bytes to a FileStream using CopyTo()
                using (var fileStream = new FileStream(localPath, FileMode.CreateNew))
                {
                    // Result waits for the pending stream task, then the whole stream is copied
                    // before the path is returned.
                    response.Result.CopyTo(fileStream);
                    return localPath;
                }
            }
        }

        /// <summary>
        /// Uses the same attempt loop as AnalyzeFileWithRetry, but calls OptimizePart for a
        /// document whose analysis has already stored a location.
        /// </summary>
        public async Task<OneOf<Analysis, Error>> OptimizePartWithRetry(string originalDocId)
        {
            var analysis = GetOrCreateAnalysis(originalDocId);
            for (int attempt = 0; attempt < MAX_RETRIES; attempt++)
            {
                var optimizePartResult = await OptimizePart(analysis);

                switch (optimizePartResult.Value)
                {
                    case Success:
                        return analysis;
                    case SecurityTokenExpiredException _:
                        _loginService.TryRefreshToken();
                        continue;
                    case Error error:
                        return error;
                }
            }
            return new Error();
        }

        private async Task<OneOf<Success, SecurityTokenExpiredException, Error>> OptimizePart(Analysis analysis)
        {
            analysis.AnalysisState = AnalysisState.Running;

            try
            {
                // This polls the Location written by AnalyzeFile. Exceptions thrown while
                // UpdateOptimizationResult downloads suggestion files run inside Match, so the
                // catch below handles them as well.
                var optimizeFileResult = await _analysisApi.PollOptimization(analysis.Location);
                return optimizeFileResult.Match<OneOf<Success, SecurityTokenExpiredException, Error>>(
                        result =>
                        {
                            UpdateOptimizationResult(result, analysis);
                            return new Success();
                        },
                        securityTokenExpired =>
                            {
                                analysis.AnalysisState = AnalysisState.Finished;
                                return securityTokenExpired;
                             },
                            timeout =>
                            {
                                OnTimeout(Properties.Resources.Optimization_PartNotOptimizable, analysis);
                                return new Success();
                            },
                            validationFailed =>
                            {
                                analysis.AnalysisState = AnalysisState.Error;
                                _logger.LogError("failed to validate analysis result:\n " + string.Join("\n",
                                        validationFailed.ConversionErrors.ToList().Select(error => error.ToString())));
                                return new Error();
                            }
                        );
            }
            catch (Exception ex)
            {
                analysis.AnalysisState = AnalysisState.Error;
                // Unlike analysis failures, this path flags the optimization part instead of
                // setting ErrorMessage.
                analysis.Optimization.HasError = true;
                _logger.LogError(string.Format(Properties.ConstantResources.LogMessage_AutomatedOptimizationError, "\r\n" + ex.GetAllExceptionMessages()), MessageId.SendingModelToAnalysis);
                return new Error();
            }
        }

        private void UpdateOptimizationResult(AnalysisDtoWithRaw analysisApiResult, Analysis analysis)
        {
            // Finished is set before the downloads. If one of them throws, OptimizePart's catch
            // overwrites the state with Error.
            analysis.AnalysisState = AnalysisState.Finished;

            // Download Suggestion files
            foreach (var suggestion in analysisApiResult.analysisDto.Result.OptimizationResult.Suggestions)
            {
                // Suggestions without a file URL are skipped. The others are downloaded and their
                // local paths collected in order.
                if (suggestion.Files.FileUrl != null)
                {
                    analysis.SuggestionFilesLocalPaths.Add(DownloadTwoPartFile(suggestion.Files.FileUrl));
                }
            }

            analysis.AddExport(analysisApiResult);

            analysis.AddOptimizationResult(analysisApiResult.analysisDto.Result);
        }

        public void CancelAnalysis(string docId)
        {
            // This creates the entry if it is absent, so cancelling an unknown document leaves a
            // Cancelled Analysis registered.
            GetOrCreateAnalysis(docId).AnalysisState = AnalysisState.Cancelled;
        }

        public void ResetAnalysis(string docId)
        {
            // A fresh Analysis replaces any existing entry and is subscribed to state forwarding
            // like one made by GetOrCreateAnalysis. Callers still holding the old object no longer
            // reach it through this service.
            var analysis = new Analysis(docId);
            analysis.AnalysisStateChanged += OnAnalysisPropertyChanged;
            _analyses[docId] = analysis;
        }

        public void DeleteAnalysis(string docId)
        {
            // Unknown ids are ignored.
            if (_analyses.ContainsKey(docId))
            {
                _analyses.Remove(docId);
            }
        }

        public string GetAnalysisError(string originalDocId)
        {
            // This reads without creating an entry, so an unknown id gives an empty string instead
            // of a new Analysis.
            return _analyses.TryGetValue(originalDocId, out var analysis) ? analysis.ErrorMessage : string.Empty;
        }

        private Analysis GetOrCreateAnalysis(string docId)
        {
            if (!_analyses.ContainsKey(docId))
            {
                var analysis = new Analysis(docId);
                analysis.AnalysisStateChanged += OnAnalysisPropertyChanged;
                _analyses.Add(docId, analysis);
            }
            return _analyses[docId];
        }

        private void OnAnalysisPropertyChanged(object sender, AnalysisStateChangedEventArgs e)
        {
            // Only changes named AnalysisState are passed on to AnalyzingStateChanged. Events for
            // other property names are dropped.
            if (e.PropertyName == nameof(AnalysisState))
            {
                AnalyzingStateChanged?.Invoke(this, e);
            }
        }
    }
}
