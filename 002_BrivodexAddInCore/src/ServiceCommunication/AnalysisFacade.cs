/*
 * Drives the analysis or optimization of one document against the service. It posts through
 * IAnalysisApi, polls until it gets a result, a timeout or an expired token, then downloads the
 * result files and builds the feedback model. Every assignment to AnalysisState raises
 * AnalysisStateChanged with the document id, so listeners follow Running to Finished, Error or
 * Cancelled. Results stay in public properties between calls, and the path lists are only ever
 * appended to. Downloads take two requests: an authorized GET whose Location header names the
 * file, then a plain GET that writes it to the temp folder.
 */
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Models.Analysis;
using Brivodex.AddIn.Core.Models.Analysis.Feedback;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Services;
using Brivodex.AddIn.Core.Util;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using OneOf;
using OneOf.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UploadState = Brivodex.AddIn.Core.ServiceCommunication.AnalysisState;

namespace Brivodex.AddIn.Core.ServiceCommunication
{
    public class AnalysisFacade
    {
        private readonly IHttpService _httpService;
        /// <summary>
        /// Created here with no authorization header, so the final file download goes out without
        /// the user's credentials.
        /// </summary>
        private readonly IHttpService _unauthorizedHttpService;

        private AnalysisState _analysisState;

        public readonly string OriginalDocId;


        private readonly IAnalysisApi _analysisApi;

        public string RepairedFileLocalPath { get; private set; }

        public List<string> IssueFilesLocalPaths { get; } = new List<string>();

        public List<string> SuggestionFilesLocalPaths { get; } = new List<string>();

        public Feedback? AnalysisFeedback { get; private set; }

        public AnalysisDto? AnalysisDto { get; private set; }

        public string? ErrorMessage { get; set; }

        public event EventHandler<AnalysisStateChangedEventArgs> AnalysisStateChanged;

        /// <summary>
        /// The setter raises the event on every assignment, even when the value is unchanged.
        /// </summary>
        public AnalysisState AnalysisState
        {
            get => _analysisState;
            private set
            {
                _analysisState = value;
                RaiseAnalysisStateChanged(OriginalDocId);
            }
        }

        public AnalysisFacade(
            IHttpService httpService,
            string originalDocId,
            IAnalysisApi analysisApi)
        {
            _httpService = httpService;
            _unauthorizedHttpService = new HttpService();
            OriginalDocId = originalDocId;
            _analysisApi = analysisApi;
        }

        /// <summary>
        /// Returns Error only when an exception escapes. A timeout, a Broken result or a failed
        /// download still return Success, with AnalysisState Error and ErrorMessage set, so callers
        /// must read the state as well.
        /// </summary>
        public async Task<OneOf<Success, SecurityTokenExpiredException, Error>> AnalyzeFile(string filepath, string material, int batchSize)
        {
            AnalysisState = UploadState.Running;

            // A missing or locked file throws inside this try and ends in the catch with state
            // Error. The using declaration keeps the file open until the try block ends, which
            // includes the whole polling wait.
            try
            {
                using FileStream fs = File.OpenRead(filepath);
                // If posting fails, its second case is returned to the caller unchanged and
                // polling is skipped; as on an expired poll, the state ends Finished.
                var postResult = _analysisApi.PostAnalysis(fs, Path.GetFileName(filepath), material, batchSize);
                if (postResult.IsT1)
                {
                    AnalysisState = UploadState.Finished;
                    return postResult.AsT1;
                }

                return (await _analysisApi.PollAnalysis(postResult.AsT0))
                  .Match<OneOf<Success, SecurityTokenExpiredException, Error>>(
                    result =>
                    {
                        // The state events fired inside UpdateAnalysisResult run before
                        // AnalysisDto is assigned, so a handler that reads AnalysisDto at that
                        // point still sees the previous value.
                        UpdateAnalysisResult(result);
                        AnalysisDto = result;
                        return default(Success);
                    },
                    securityTokenExpired =>
                    {
                        AnalysisState = UploadState.Finished;
                        return securityTokenExpired;
                    },
                    timeout =>
                    {
                        // A timeout sets Error with the message but returns Success, and keeps the
                        // partial dto from the timeout case.
                        OnTimeout(Resources.Analysis_PartNotAnalyzable);
                        AnalysisDto = timeout.AnalysisDto;
                        return default(Success);
                    });
            }
            catch (Exception exception)
            {
                // Any exception from opening the file, posting or polling lands here. The
                // exception details go to the log, while ErrorMessage gets the generic resource
                // text.
                AnalysisState = UploadState.Error;
                ErrorMessage = Resources.Analysis_PartNotAnalyzable;
                CoreLogger.Log.Error(
                    string.Format(
                        ConstantResources.LogMessage_SendingFileToAnalysisError,
                        "\r\n" + exception.GetAllExceptionMessages("")),
                    MessageId.SendingModelToAnalysis);

                return default(Error);
            }
        }

        /// <summary>
        /// Only sets the state and raises the event. A running AnalyzeFile or OptimizePart is not
        /// stopped and may later overwrite Cancelled with Finished or Error.
        /// </summary>
        public void CancelAnalysis()
        {
            AnalysisState = UploadState.Cancelled;
        }

        /// <summary>
        /// Triggers the automated optimization for an already analyzed part.
        /// This assumes <see cref="AnalyzeFile"/> has been called for partId before.
        /// </summary>
        /// <param name="partId">Service ID of part</param>
        public async Task<OneOf<Success, SecurityTokenExpiredException, Error>> OptimizePart(string partId, string originalDocId)
        {
            // Follows the same post, poll and match pattern as AnalyzeFile, with optimization
            // messages.
            AnalysisState = UploadState.Running;

            try
            {
                var postResult = _analysisApi.PostOptimization(partId);
                if (postResult.IsT1)
                {
                    AnalysisState = UploadState.Finished;
                    return postResult.AsT1;
                }

                return (await _analysisApi.PollOptimization(postResult.AsT0))
                    .Match<OneOf<Success, SecurityTokenExpiredException, Error>>(
                        result =>
                        {
                            UpdateOptimizationResult(result, originalDocId);
                            AnalysisDto = result;
                            return default(Success);
                        },
                        securityTokenExpired =>
                        {
                            AnalysisState = UploadState.Finished;
                            return securityTokenExpired;
                        },
                        timeout =>
                        {
                            OnTimeout(Resources.Optimization_PartNotOptimizable);
                            AnalysisDto = timeout.AnalysisDto;
                            return default(Success);
                        });
            }
            catch (Exception exception)
            {
                AnalysisState = UploadState.Error;
                ErrorMessage = Resources.Optimization_PartNotOptimizable;
                CoreLogger.Log.Error(
                    string.Format(
                        ConstantResources.LogMessage_AutomatedOptimizationError,
                        "\r\n" + exception.GetAllExceptionMessages("")),
                    MessageId.SendingModelToAnalysis);

                return default(Error);
            }
        }

        /// <summary>
        /// Sets Finished before downloading and has no try of its own. A failed suggestion download
        /// therefore propagates to OptimizePart's catch, which sets Error and returns Error, unlike
        /// the analysis path.
        /// </summary>
        private void UpdateOptimizationResult(AnalysisDto dto, string originalDocId)
        {
            AnalysisState = UploadState.Finished;

            var suggestions = dto.Result.OptimizationResult.Suggestions;

            foreach (var suggestion in suggestions)
            {
                // Suggestions without a file URL are skipped, so SuggestionFilesLocalPaths may
                // hold fewer entries than there are suggestions.
                if (suggestion.Files.FileUrl != null)
                {
                    SuggestionFilesLocalPaths.Add(DownloadTwoPartFile(suggestion.Files.FileUrl));
                }
            }

            AnalysisFeedback = FeedbackFactory.BuildFeedbackModel(dto);
        }

        private void OnTimeout(string errorMessage)
        {
            AnalysisState = AnalysisState.Error;
            ErrorMessage = errorMessage;
            CoreLogger.Log.Warn(ConstantResources.LogMessage_TimeoutOccured, MessageId.TimeoutOccured);
        }

        /// <summary>
        /// Called only from the AnalysisState setter, where CallerMemberName fills in the property
        /// name, so the event carries that name together with the document id.
        /// </summary>
        private void RaiseAnalysisStateChanged(string docId, [CallerMemberName] string? propertyName = null)
        {
            if (propertyName != null)
            {
                AnalysisStateChanged?.Invoke(this, new AnalysisStateChangedEventArgs(propertyName, docId));
            }
        }

        /// <summary>
        /// A Broken result ends in Error with the not-analyzable message and no feedback built. Any
        /// exception is caught here, so a failed download sets Error while AnalyzeFile still
        /// returns Success.
        /// </summary>
        private void UpdateAnalysisResult(AnalysisDto dto)
        {
            try
            {
                if (dto.State == ResultState.Broken)
                {
                    AnalysisState = UploadState.Error;
                    ErrorMessage = Resources.Analysis_PartNotAnalyzable;
                    return;
                }

                // Finished is raised before the downloads, so listeners can see Finished followed
                // by Error if a download throws.
                AnalysisState = UploadState.Finished;

                Result? result = dto.Result;

                if (result != null)
                {
                    // The null-conditional covers a missing DesignAdvice; blank or whitespace URLs
                    // are skipped too.
                    if (!string.IsNullOrWhiteSpace(result.DesignAdvice?.FileUrl))
                    {
                        // this downloads the .2part on which the file URL persists
                        RepairedFileLocalPath = DownloadTwoPartFile(
                            new Uri(result.DesignAdvice.FileUrl!));
                    }

                    foreach (var issue in result.Issues)
                    {
                        if (!string.IsNullOrWhiteSpace(issue.PreviewUrl))
                        {
                            // this downloads the .png on which the URL points
                            IssueFilesLocalPaths.Add(DownloadTwoPartFile(
                                new Uri(issue.PreviewUrl!)));
                        }
                    }
                }

                // Runs only after every download has succeeded; any exception above leaves
                // AnalysisFeedback as it was.
                AnalysisFeedback = FeedbackFactory.BuildFeedbackModel(dto);
            }
            catch (Exception exception)
            {
                AnalysisState = UploadState.Error;
                ErrorMessage = Resources.Analysis_PartNotAnalyzable;
                CoreLogger.Log.Error(
                    string.Format(
                        ConstantResources.LogMessage_SendingFileToAnalysisError,
                        "\r\n" + exception.GetAllExceptionMessages("")),
                    MessageId.SendingModelToAnalysis);
            }
        }

        /// <summary>
        /// The given Uri should point to a .2part file.
        /// The two part file contains a link to a .png file or a repaired .3dxml
        /// which will then be downloaded to disk and its local path will be returned
        /// </summary>
        /// <param name="fileGetUri">the redirect URI to a .2part</param>
        /// <returns>The local path to the downloaded file</returns>
        private string DownloadTwoPartFile(Uri fileGetUri)
        {
            // Get blocks until the request completes. EnsureSuccessStatusCode throws on a non-2xx
            // status, which the callers' catch blocks turn into Error, and the response's Location
            // header is then taken as the real file address.
            var twoPartResponse = _httpService.Get(fileGetUri);
            twoPartResponse.EnsureSuccessStatusCode();
            var realTargetUri = twoPartResponse.Headers.Location;
            return DownloadFile(realTargetUri);
        }

        private string DownloadFile(Uri fileUri)
        {
            // The name comes from the last path segment only. A URI whose path ends in
            // /files/abc.png, with any query, is saved as abc.png in the temp folder, and two URIs
            // ending in the same name write to the same file.
            var targetPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileUri.LocalPath));

            // Deleting first lets FileMode.CreateNew succeed, since CreateNew throws when the file
            // already exists.
            if (File.Exists(targetPath))
            {
                // auto replace in case this already exists
                File.Delete(targetPath);
            }

            // The unauthorized client fetches the file, and Result blocks until the stream is
            // available. The path is returned only after the file stream has been disposed and
            // flushed.
            using (var getFileResponse = _unauthorizedHttpService.GetStreamAsync(fileUri))
            using (var fileStream = new FileStream(targetPath, FileMode.CreateNew))
            {
                getFileResponse.Result.CopyTo(fileStream);
                return targetPath;
            }
        }
    }
}
