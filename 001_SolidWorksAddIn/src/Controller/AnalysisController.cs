/*
 * Drives analysis of the active SolidWorks part. It checks that the document can be analyzed,
 * saves it to a temp file, and sends it to the analysis service with the chosen material, batch
 * size and profile. It then requests an optimization for the same document id. Results go to the
 * view model captured at the start, and the returned models are loaded into the original part,
 * with visibility handlers wired to the warnings and the feasibility result. The support checks
 * share the size flag, the document id it was taken for and the last reason text, which
 * GetUserMessage later shows. Login and logout events refresh or empty the profile list.
 */
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Service;
using SolidWorksAddIn.Framework.SolidWorks;
using SolidWorks.Interop.sldworks;
using System;
using System.Diagnostics;
using System.IO;
using Brivodex.AddIn.Core.Model.Analysis;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Framework.Logging;
using OneOf.Types;
using SolidWorks.Interop.swconst;
using Brivodex.AddIn.Core.Model.Material;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using SolidWorksAddIn.Application.Material;
using System.Collections.Generic;
using System.Linq;
using SolidWorksAddIn.UI.ViewModels;
using OneOf;
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Json;
using Microsoft.IdentityModel.Tokens;
using System.ComponentModel;
using Brivodex.AddIn.Core.Models.Analysis;
using Feasibility = Brivodex.AddIn.Core.Model.Analysis.Feasibility;
using Brivodex.AddIn.Core.Model.AnalysisProfile;

namespace SolidWorksAddIn.Controller
{
    public class AnalysisController
    {
        /// <summary>
        /// Starts true so the size check blocks nothing until a temp file has been measured; only
        /// IsDocumentSizeSupported writes it.
        /// </summary>
        private bool _isDocumentSizeSupported = true;
        /// <summary>
        /// The document whose temp file the size flag was taken from.
        /// </summary>
        private string _sizeCheckedDocId = string.Empty;
        /// <summary>
        /// Last reason written by the support and size checks; GetUserMessage returns it when
        /// analysis is not supported. Each failing check overwrites it, and nothing here resets it
        /// to empty.
        /// </summary>
        private string _analysisNotSupportedReason = string.Empty;

        /// <summary>
        /// Shown to the user in megabytes by the size message.
        /// </summary>
        private const uint MAX_FILESIZE_MB = 5;
        /// <summary>
        /// Byte limit derived from MAX_FILESIZE_MB: 5 * 1024 * 1024 = 5,242,880. A temp file of
        /// exactly this size is already rejected, as the check uses &gt;=.
        /// </summary>
        private const uint MAX_FILESIZE_BYTES = MAX_FILESIZE_MB * 1024 * 1024;
        /// <summary>
        /// Stored as a model id when no body was loaded, because the analyzed document is not a
        /// single part or the import failed.
        /// </summary>
        private const int INVALID_ID = -1;
        /// <summary>
        /// User preference toggle read by Is3DInterconnectEnabled; analysis is refused while it is
        /// off.
        /// </summary>
        private const int CONSIDER_3D_INTERCONNECT_TOGGLE = 691;
        private readonly IContextManager _contextManager;
        private readonly ILoginService _loginService;
        private readonly IAnalysisService _analysisService;
        private readonly ISolidWorksService _swService;
        private readonly ISldWorks _sldWorks;
        private readonly ILogger _logger;
        private readonly IModelLoader _modelLoader;
        private readonly ConstantResourceService _constantResourceService;
        private readonly MaterialService _materialService;
        private readonly AuthenticationEvent _authenticationEvent;
        private readonly AnalysisProfileApi _analysisProfileApi;

        public AnalysisController(IContextManager contextManager, ILoginService loginService, IAnalysisService analysisService,
            ISolidWorksService swService, ISldWorks sldWorks, ILogger logger,
            IModelLoader modelLoader, ConstantResourceService constantResourceService, MaterialService materialService, AuthenticationEvent authenticationEvent, AnalysisProfileApi analysisProfileApi)
        {
            _contextManager = contextManager;
            _loginService = loginService;
            _analysisService = analysisService;
            _swService = swService;
            _sldWorks = sldWorks;
            _logger = logger;
            _modelLoader = modelLoader;
            _constantResourceService = constantResourceService;
            _materialService = materialService;
            _authenticationEvent = authenticationEvent;
            _analysisProfileApi = analysisProfileApi;
            // The handlers stay attached for the controller's lifetime, and when they fire only
            // the active document's view model is touched.
            _authenticationEvent.LoginEventHandler += FetchAnalysisProfileInfos;
            _authenticationEvent.LogoutEventHandler += ResetAnalysisProfileInfos;
        }

        /// <summary>
        /// Resolved from the current SolidWorks document on every access, so two reads can give
        /// different view models if the user switches documents; AnalyzeDocument copies it to a
        /// local before awaiting.
        /// </summary>
        private IAnalysisViewModel? ActiveAnalysisViewModel => _contextManager.ActiveContext()?.GetAnalysisViewModel();
        private Analysis? ActiveAnalysis => ActiveAnalysisViewModel?.Analysis;

        public async Task FetchAnalysisProfileInfos()
        {
            OneOf<UserAnalysisProfileInfo, JsonConversionFailed, SecurityTokenExpiredException> profileInfoOrError = await _analysisProfileApi.GetAnalysisProfileInfo();

            // On a conversion failure or an expired token the current list is left unchanged.
            if (!profileInfoOrError.TryPickT0(out UserAnalysisProfileInfo analysisProfileInfo, out _))
            {
                return;
            }

            // Only the active document's page gets the new list; contexts of other open documents
            // keep theirs.
            ActiveAnalysisViewModel?.PartInputViewModel.UpdateAnalysisProfileInfos(analysisProfileInfo.ProfileInfos);
        }

        private Task ResetAnalysisProfileInfos()
        {
            // Replaces the list with an empty one, again only on the active document's page.
            ActiveAnalysisViewModel?.PartInputViewModel.UpdateAnalysisProfileInfos(new List<AnalysisProfileInfo>());
            return Task.CompletedTask;
        }

        public async Task AnalyzeDocument()
        {
            var analysisViewModel = ActiveAnalysisViewModel;

            if (analysisViewModel is null)
            {
                return;
            }

            // A second run while one is loading acts as a cancel for the active document rather
            // than a new request.
            if (analysisViewModel.IsLoading)
            {
                _analysisService.CancelAnalysis(_swService.ActiveDocId);
                return;
            }

            // Assemblies get an explicit message; other documents that are not single parts are
            // ignored silently below.
            if (_swService.ActiveDoc.IsAssembly())
            {
                _sldWorks.SendMsgToUser($"This is an assembly: {_swService.ActiveDoc.GetPathName()}");
                return;
            }

            if (!_swService.ActiveDoc.IsSinglePart())
            {
                return;
            }

            // Set before saving so the page shows loading during the save; the size-check exit and
            // RunAnalysisAndUpdateViewModel clear it again.
            analysisViewModel.IsLoading = true;
            _swService.RegisterMainBody();

            var tempFilePath = _swService.SaveModelToTempFile();

            // A failed save gives null; a file at or over the limit also sets the reason text that
            // GetUserMessage shows.
            if (tempFilePath is null || !IsDocumentSizeSupported(tempFilePath))
            {
                analysisViewModel.IsLoading = false;
                return;
            }

            // The analyzed document's view model and id are kept, as the user may switch documents
            // while the service works.
            var docId = _swService.ActiveDocId;
            await RunAnalysisAndUpdateViewModel(tempFilePath, analysisViewModel, docId);
            // Optimization runs after the analysis has finished, whether it succeeded or failed,
            // but not if the analysis threw, since the exception propagates out before this line.
            await RunOptimizationAndUpdateViewModel(analysisViewModel, docId);
        }

        private async Task RunAnalysisAndUpdateViewModel(string tempFilePath, IAnalysisViewModel analysisViewModel, string docId)
        {
            try
            {
                // Resolves the material from the selected key and the part; the mapped display
                // material is looked up from the same value before the request is sent.
                var brivodexMaterial = _materialService.GetCurrentMaterial(analysisViewModel.PartInputViewModel.SelectedMaterial.Key, _swService.ActiveDoc.AsPartDoc());

                analysisViewModel.PartInputViewModel.MappedMaterial = BrivodexMaterial.AllMaterialsTranslated[brivodexMaterial];

                // The docId captured by the caller, not the current active id, identifies the
                // document to the service, so a document switch during the await does not redirect
                // the request.
                var analysisResultOrError = await _analysisService.AnalyzeFileWithRetry(tempFilePath, brivodexMaterial, analysisViewModel.PartInputViewModel.BatchSize, docId, analysisViewModel.PartInputViewModel.SelectedAnalysisProfileInfo.ProfileId);

                // Success updates the view model and loads the returned models; the error branch
                // does nothing here, and the error text is fetched later through GetAnalysisError.
                analysisResultOrError.Switch(
                    successfulAnalysis =>
                    {
                        analysisViewModel.UpdateAnalysis(successfulAnalysis);
                        // The original document is activated before loading, as the visibility
                        // handlers registered next act on _swService.ActiveDoc rather than on the
                        // original document.
                        ActivateOriginalDoc(successfulAnalysis);
                        LoadDesignAdviceModels(successfulAnalysis);
                        LoadIssueModels(successfulAnalysis);
                    },
                    _ =>
                    {
                    });
            }
            finally
            {
                // Reached on success, error and exception alike, so loading always ends.
                analysisViewModel.IsLoading = false;
                analysisViewModel.OnAnalysisStateChanged();
            }
        }

        private async Task RunOptimizationAndUpdateViewModel(IAnalysisViewModel analysisViewModel, string docId)
        {
            analysisViewModel.OptimizationViewModel.IsOptimizing = true;

            // Uses the same captured docId; a failed optimization leaves the analysis as it was.
            var optimizationOrError = await _analysisService.OptimizePartWithRetry(docId);

            optimizationOrError.Switch(
                analysis =>
                {
                    analysisViewModel.UpdateAnalysis(analysis);
                },
                _ =>
                {
                });

            analysisViewModel.OptimizationViewModel.IsOptimizing = false;
            analysisViewModel.OnAnalysisStateChanged();
        }

        private void ActivateOriginalDoc(Analysis result)
        {
            var errors = 0;

            // swDontRebuildActiveDoc activates without rebuilding; errors receives the SolidWorks
            // error code, and a non-zero value is only logged.
            _sldWorks.ActivateDoc3(result.OriginalDocId, true, (int)swRebuildOnActivation_e.swDontRebuildActiveDoc, ref errors);
            if (errors != 0)
            {
                _logger.LogError(string.Format(ConstantResources.LogMessage_DocumentActivationFailed, result.OriginalDocId, errors), MessageId.AnalysisError);
            }
        }

        private void LoadIssueModels(Analysis result)
        {
            var documentOfAnalyzedModel = _sldWorks.GetModelDoc(result.OriginalDocId);
            var isOriginalPart = documentOfAnalyzedModel?.IsSinglePart() ?? false;
            // Each issue file is paired with its position so it can be matched with the warning at
            // the same index; Warnings needs an entry for every path.
            var tempfiles = result.IssueFilesLocalPaths.Select((path, i) => new IndexedFilePath() { Index = i, Path = path }).ToList();
            foreach (var tempfile in tempfiles)
            {
                var warning = result.Feasibility.Warnings[tempfile.Index];
                // Issue models are loaded only when the original document is found and is a single
                // part; otherwise, or when loading returns null, the warning gets INVALID_ID.
                warning.ModelId = isOriginalPart
                    ? _modelLoader.LoadIssueModel(tempfile.Path, documentOfAnalyzedModel)?.GetID() ?? INVALID_ID
                    : INVALID_ID;
                // Toggling IsVisible later shows or hides the warning's area through this handler.
                warning.PropertyChanged += OnWarningPropertyChanged;
            }
        }

        private void OnWarningPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Warning warning && e.PropertyName == nameof(warning.IsVisible))
            {
                // Applies to the currently active document, using the id stored when the issue
                // model was loaded.
                _swService.GetFeatureOrganizer().SetWarningAreaVisibility(_swService.ActiveDoc, warning.ModelId, warning.IsVisible);
            }
        }

        private void LoadDesignAdviceModels(Analysis result)
        {
            var documentOfAnalyzedModel = _sldWorks.GetModelDoc(result.OriginalDocId);
            var isOriginalPart = documentOfAnalyzedModel?.IsSinglePart() ?? false;

            // No design advice model is loaded and no handler is attached when the repaired file
            // is absent; File.Exists also returns false for a null or empty path.
            if (File.Exists(result.RepairedFileLocalPath))
            {
                var feasibility = result.Feasibility;
                feasibility.DesignAdviceModelId = isOriginalPart
                    ? _modelLoader.LoadDesignAdviceModel(result.RepairedFileLocalPath, documentOfAnalyzedModel)?.GetID() ?? INVALID_ID
                    : INVALID_ID;
                feasibility.PropertyChanged += OnFeasibilityPropertyChanged;
            }
        }

        private void OnFeasibilityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Feasibility feasibility && e.PropertyName == nameof(feasibility.IsDesignAdviceModelVisible))
            {
                _swService.GetFeatureOrganizer().SetBodyVisibility(_swService.ActiveDoc, feasibility.DesignAdviceModelId, feasibility.IsDesignAdviceModelVisible);
            }
        }

        public bool CanAnalyze()
        {
            // Besides answering, CanAnalyze refreshes the view model's supported flag, so each
            // command requery updates the page.
            if (ActiveAnalysisViewModel is not null)
            {
                ActiveAnalysisViewModel.IsDocumentAnalysisSupported = IsDocumentAnalysisSupported();
            }
            // A null ActiveAnalysis passes the last test, since null is not Running; the support
            // check runs a second time here and may rewrite the reason text.
            return _loginService.UserInfo.IsUserLoggedIn && IsDocumentAnalysisSupported() && ActiveAnalysis?.AnalysisState is not AnalysisState.Running;
        }

        /// <summary>
        /// Picks one message in priority order: a running analysis or a failed optimization gives
        /// none, then part-type results, then the not-supported reason, then the service's error
        /// for the active document.
        /// </summary>
        public string GetUserMessage()
        {
            //here you can know why you are not able to analyze
            if (ActiveAnalysis?.AnalysisState == AnalysisState.Running
                || ActiveAnalysis?.Optimization?.State == OptimizationResultState.Error)
            {
                return string.Empty;
            }

            if (ActiveAnalysis?.PartType is ResultType.Water_Tightness)
            {
                return _constantResourceService.AnalysisPartTypeError;
            }
            else if (ActiveAnalysis?.PartType is ResultType.Activate_Service || ActiveAnalysis?.PartType is ResultType.Product_Fee)
            {
                return _constantResourceService.AnalysisResultUnavailableError;
            }

            // When optimization succeeded, the not-supported reason is skipped and only a service
            // error can still be shown.
            var isSuggestedPart = ActiveAnalysis?.Optimization?.State == OptimizationResultState.Success;

            if (!IsDocumentAnalysisSupported() && !isSuggestedPart)
            {
                return _analysisNotSupportedReason;
            }

            // Any state other than Error yields no message; a null error text also becomes empty.
            if (_analysisService.GetAnalysisState(_swService.ActiveDocId) != AnalysisState.Error)
            {
                return string.Empty;
            }

            return _analysisService.GetAnalysisError(_swService.ActiveDocId) ?? string.Empty;
        }

        private bool IsDocumentAnalysisSupported()
        {
            // Checks run in order and each failing one sets the reason: the interconnect setting
            // first, then the document type, then the body count.
            if (!Is3DInterconnectEnabled())
            {
                _analysisNotSupportedReason = Resources.Analysis_Enable3DInterconnect;
                return false;
            }

            if (!_swService.ActiveDoc.IsSinglePart())
            {
                _analysisNotSupportedReason = Resources.Analysis_FileFormatNotSupportedMessage;
                return false;
            }

            var documentsAllBodies = _swService.ActiveDoc.AsPartDoc().GetAllBodies(swBodyType_e.swAllBodies);

            // More than one body sets the multibody reason; zero bodies fails the final test
            // without setting a reason, so the previous text stays.
            if (documentsAllBodies.Count > 1)
            {
                _analysisNotSupportedReason = Resources.Analysis_MultibodyPartAnalysisNotSupported;
            }

            // The size flag comes from the last temp file checked and holds only for its document.
            return (_isDocumentSizeSupported || _sizeCheckedDocId != _swService.ActiveDocId) && documentsAllBodies.Count == 1;
        }

        private bool Is3DInterconnectEnabled()
        {
            return _sldWorks.GetUserPreferenceToggle(CONSIDER_3D_INTERCONNECT_TOGGLE);
        }

        private bool IsDocumentSizeSupported(string docPath)
        {
            // The id is recorded before measuring, so the flag below always belongs to the
            // document that was active at this check.
            _sizeCheckedDocId = _swService.ActiveDocId;
            if (!File.Exists(docPath))
            {
                // A missing temp file counts as supported.
                _isDocumentSizeSupported = true;
            }
            else
            {
                _isDocumentSizeSupported = true;
                FileInfo info = new FileInfo(docPath);
                // Example: a 6 MB file of 6,291,456 bytes is at least 5,242,880, so it fails, and
                // the message names the 5 MB limit and the file name.
                if (info.Length >= MAX_FILESIZE_BYTES)
                {
                    _analysisNotSupportedReason = string.Format(Resources.Analysis_FileSizeNotSupportedMessage, MAX_FILESIZE_MB, Path.GetFileName(docPath));
                    _isDocumentSizeSupported = false;
                }
            }

            return _isDocumentSizeSupported;
        }
    }
}
