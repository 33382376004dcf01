/*
 * Loads the optimization suggestions of a finished analysis into the active part. OptimizePart
 * pairs each suggestion file with its index and imports it as a body. It stores the body id on the
 * suggestion at that index and hooks the suggestion's visibility toggle to the feature organizer.
 * The analysis is then marked as loaded and the page is refreshed. CanOptimize gates this on login
 * and a finished analysis.
 */
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Framework.SolidWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Service;
using Xarial.XCad.SolidWorks;
using SolidWorksAddIn.UI.ViewModels;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.Util;

namespace SolidWorksAddIn.Controller
{
    public class OptimizationController
    {
        private readonly ISolidWorksService _swService;
        private readonly IAnalysisService _analysisService;
        private readonly IModelLoader _modelLoader;
        private readonly IContextManager _contextManager;
        private ILoginService _loginService;
        private IModelDocUtils _modelDocUtils;

        public OptimizationController(IModelLoader modelLoader, IContextManager contextManager,
            ISolidWorksService swService, IAnalysisService analysisService, ILoginService loginService, IModelDocUtils modelDocUtils)
        {
            _contextManager = contextManager;
            _swService = swService;
            _analysisService = analysisService;
            _loginService = loginService;
            _modelDocUtils = modelDocUtils;
            _modelLoader = modelLoader;
        }

        private IAnalysisViewModel? ActiveAnalysisViewModel => _contextManager.ActiveContext()?.GetAnalysisViewModel();
        private Analysis? ActiveAnalysis => ActiveAnalysisViewModel?.Analysis;

        private bool HasAnalysisResult()
        {
            // Only Finished counts; with no active analysis the comparison is false.
            return ActiveAnalysis?.AnalysisState == AnalysisState.Finished;
        }

        public bool CanOptimize()
        {
            return _loginService.UserInfo.IsUserLoggedIn && HasAnalysisResult();
        }

        public void OptimizePart()
        {
            var analysisViewModel = ActiveAnalysisViewModel;
            if (analysisViewModel is null)
            {
                return;
            }

            if (!_modelDocUtils.IsSinglePart(_swService.ActiveDoc))
            {
                return;
            }

            // Needs a non-null active analysis with a list of suggestion paths; HasAnalysisResult
            // in CanOptimize requires a finished one.
            var analysis = ActiveAnalysis;
            var tempfiles = analysis.SuggestionFilesLocalPaths.Select((path, i) => new IndexedFilePath() { Index = i, Path = path }).ToList();

            if (!tempfiles.Any())
            {
                return;
            }
            // The flag is set only once there are bodies to load, so the early returns above
            // leave the page idle.
            analysisViewModel.OptimizationViewModel.IsOptimizing = true;
            LoadOptimizedModels(tempfiles, analysis);
            analysisViewModel.OptimizationViewModel.IsOptimizing = false;
            // Marks the suggestions as loaded on the analysis itself, then raises the state change
            // so the page rereads it.
            analysis.Optimization.OptimizationIsLoaded = true;
            analysisViewModel.OnAnalysisStateChanged();
        }

        private void LoadOptimizedModels(List<IndexedFilePath> items, Analysis analysis)
        {
            // Loaded results should be shown both in isometric view
            _swService.ActiveDoc.ShowIsometricView();

            foreach (var item in items)
            {
                // Suggestions needs an entry at each file index; a null entry skips loading that
                // file, but the view is still zoomed.
                var suggestion = analysis.Optimization.Suggestions[item.Index];

                if (suggestion is not null)
                {
                    var suggestionFeature = _modelLoader.LoadOptimizedModel(item.Path, _swService.ActiveDoc, item.Index);

                    // A failed import loads no body: -1 is the suggestion's no-model id.
                    suggestion.ModelId = suggestionFeature?.GetID() ?? -1;
                    suggestion.PropertyChanged += OnSuggestionPropertyChanged;
                }
                // Zooming after each file keeps every body loaded so far in view.
                _swService.ActiveDoc.ViewZoomtofit2();

            }
            // Clears the selection once all files are loaded.
            _swService.ActiveDoc.ClearSelection2(true);
        }

        private void OnSuggestionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Suggestion suggestion && e.PropertyName == nameof(suggestion.IsVisible))
            {
                // Acts on the currently active document, which may differ from the one the body
                // was loaded into if the user switched.
                _swService.GetFeatureOrganizer().SetBodyVisibility(_swService.ActiveDoc, suggestion.ModelId, suggestion.IsVisible);
            }
        }
    }
}
