/*
 * Starts and stops the add-in inside SolidWorks. OnConnect builds its services by hand in
 * dependency order, settings and logging first, then attaches the command and SolidWorks document
 * events, loads the WPF resources and tries a saved login. OnDisconnect removes the event
 * subscriptions, clears the document contexts and disposes the updater. StartDocument gives the
 * active document its context, keyed by its title, and for a part hooks the close notification.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Api;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Auth;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Framework.Updater;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Service;
using Microsoft.Extensions.Logging;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Application.Material;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Framework.SolidWorks;
using SolidWorksAddIn.Framework.SolidWorks.Material;
using SolidWorksAddIn.Framework.Winget;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI;
using SolidWorksAddIn.UI.ViewModels;

namespace SolidWorksAddIn
{
    public partial class SwAddin
    {
        /// <summary>
        /// Builds the add-in's services, registers its commands and listens to SolidWorks. Any
        /// failure ends the start and is reported by LogStartupException.
        /// </summary>
        public override void OnConnect()
        {
            try
            {
                FixAssemblyResolvingForUnsafe();
                // Settings load first because logging, error tracking, auth and the APIs are
                // configured from them; a failed load goes to LogStartupExceptionWithFallback,
                // whose result is then used as the settings.
                _appSettings = LoadAppSettings().Match(appSettings => appSettings, LogStartupExceptionWithFallback);
                _loggerFactory = ConfigureLogging(_appSettings);
                _logger = _loggerFactory.CreateLogger<SwAddin>();
                _logger.LogInformation(string.Format(ConstantResources.LogMessage_StartupInfo, Process.GetCurrentProcess().Id));

                var versionUtils = new VersionUtils();
                // One error context, holding the SolidWorks revision, is passed to LoginService,
                // AnalysisService and, when Sentry is used, the tracker.
                var errorContext = new ErrorContext { SolidWorksVersion = Application.Sw.RevisionNumber() };
                // An empty or missing Sentry DSN keeps errors in the log; otherwise they go to
                // Sentry with the add-in version, environment and the error context.
                _errorTracker = string.IsNullOrEmpty(_appSettings.Sentry.Dsn)
                    ? new LoggingTracker(_loggerFactory.CreateLogger<LoggingTracker>())
                    : new SentryTracker(_appSettings.Sentry.Dsn, _appSettings.Sentry.SentryDebugModeEnabled,
                        versionUtils.GetCurrentVersion(), _appSettings.Environment, errorContext);
                _constantResourceService = new ConstantResourceService();

                var httpService = new HttpService();
                // A second HttpService instance goes to AnalysisService as its unauthorized
                // service, apart from the one shared by auth and the APIs.
                var unauthorizedHttpService = new HttpService();
                var jsonConverter = new JsonConverter(new JsonSerializerOptionsProvider().SnakeCase(), _errorTracker);
                var authService = new AwsCognitoAuthService(httpService, jsonConverter, _appSettings, _loggerFactory.CreateLogger<AwsCognitoAuthService>());
                // Credentials are kept in the Windows credential store; elsewhere only for the session.
                ICredentialsRepository credentialsRepository = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                    ? new WindowsCredentialsRepository(_loggerFactory.CreateLogger<WindowsCredentialsRepository>())
                    : new InMemoryCredentialsRepository();
                // The same AuthenticationEvent instance is given to LoginService and
                // AnalysisController, linking the login to the analysis side.
                var authenticationEvent = new AuthenticationEvent();
                _loginService = new LoginService(authService, errorContext, _loggerFactory.CreateLogger<LoginService>(), credentialsRepository, authenticationEvent);
                // Subscribed before TryAutoLogin below, so a change made by the automatic login
                // reaches OnLoginServicePropertyChanged.
                _loginService.PropertyChanged += OnLoginServicePropertyChanged;

                var analysisApi = new AnalysisApi(httpService, _appSettings, jsonConverter);
                AnalysisService = new AnalysisService(httpService, errorContext, _errorTracker, unauthorizedHttpService, _loginService,
                    analysisApi, _loggerFactory.CreateLogger<AnalysisService>(), new FileReader());
                var analysisProfileApi = new AnalysisProfileApi(httpService, _appSettings, jsonConverter);

                // ContextManager builds contexts through CreateContext; the SolidWorks service,
                // model loader and both controllers below share this one manager.
                _contextManager = new ContextManager(CreateContext, Application.Sw);
                _swService = new SolidWorksService(Application, _contextManager, _loggerFactory.CreateLogger<SolidWorksService>());
                var partLoader = new PartLoader(Application.Sw, _loggerFactory.CreateLogger<PartLoader>());
                var modelLoader = new ModelLoader(partLoader, (MathUtility)Application.Sw.GetMathUtility(),
                    _loggerFactory.CreateLogger<ModelLoader>(), _contextManager);
                // Automapped material resolution reads the material databases SolidWorks reports
                // and compares names with a Wagner-Fischer edit-distance substring similarity.
                var materialService = new MaterialService(_appSettings.MaterialMappingConfig,
                    new SolidWorksMaterialRepository(new MaterialDatabaseReader((string[])Application.Sw.GetMaterialDatabases())),
                    new WagnerFischerSubstringSimilarity(), _loggerFactory.CreateLogger<MaterialService>());
                _analysisController = new AnalysisController(_contextManager, _loginService, AnalysisService, _swService, Application.Sw,
                    _loggerFactory.CreateLogger<AnalysisController>(), modelLoader, _constantResourceService, materialService,
                    authenticationEvent, analysisProfileApi);
                _optimizationController = new OptimizationController(modelLoader, _contextManager, _swService, AnalysisService, _loginService, new ModelDocUtils());

                var updaterLogger = _loggerFactory.CreateLogger<WingetUpdater>();
                _updater = new WingetUpdater(new WingetCliWrapper(updaterLogger), new WingetVersionParser(versionUtils),
                    new UpdateInfoFactory(updaterLogger, versionUtils), updaterLogger, _errorTracker);
                _analysisViewModelFactory = new AnalysisViewModelFactory(_analysisController);

                var commandGroup = CommandManager.AddCommandGroup<Commands>();
                commandGroup.CommandClick += OnCommandClick;
                commandGroup.CommandStateResolve += OnCommandStateResolve;
                var contextMenu = CommandManager.AddContextMenu<ContextMenuCommands>();
                contextMenu.CommandClick += OnContextMenuClick;
                contextMenu.CommandStateResolve += OnContextMenuStateResolve;

                var sw = (SldWorks)Application.Sw;
                sw.FileNewNotify2 += OnFileNew;
                sw.FileOpenPostNotify += OnFileOpened;

                // The views' resources are loaded before the first step that can build a page: a
                // saved login makes the open document's page. Without WPF the start ends here.
                ApplicationResourceHelper.EnsureApplicationResources();
                _loginService.TryAutoLogin();

                // A newer version found by the updater opens the update popup, run through
                // RunOnUiThread rather than directly.
                if (_updater.UpdateInfo.HasNewerVersion)
                {
                    RunOnUiThread(ShowUpdatePopup);
                }
            }
            catch (Exception e)
            {
                // A failure leaves the services created before it in place and the later ones
                // null, which OnDisconnect allows for with its null checks.
                LogStartupException(e);
            }
        }

        /// <summary>
        /// Detaches the document events first so no new or opened document reaches the add-in while
        /// its contexts are cleared, then disposes the updater if it is disposable and logs the
        /// process id.
        /// </summary>
        public override void OnDisconnect()
        {
            var sw = (SldWorks)Application.Sw;
            sw.FileNewNotify2 -= OnFileNew;
            sw.FileOpenPostNotify -= OnFileOpened;
            if (_loginService != null)
            {
                _loginService.PropertyChanged -= OnLoginServicePropertyChanged;
            }

            // Null-conditional because a failed OnConnect may never have created the manager.
            _contextManager?.ClearContexts();
            (_updater as IDisposable)?.Dispose();
            _logger?.LogInformation(string.Format(ConstantResources.LogMessage_ShutdownInfo, Process.GetCurrentProcess().Id));
        }

        /// <summary>
        /// Gives a new or opened document its context, and a part the notification that drops it
        /// again when the part closes.
        /// </summary>
        private void StartDocument()
        {
            // Nothing happens when no document is active or the active one is not a ModelDoc2.
            if (Application.Sw.ActiveDoc is not ModelDoc2 doc)
            {
                return;
            }

            // The title serves as the document id the contexts are keyed by; the returned context
            // itself is not needed here.
            _contextManager.GetContext(doc.GetTitle());
            if (doc is PartDoc part)
            {
                // The lambda captures doc, so OnPartClosing gets the document while the
                // notification's own argument is ignored; only parts get this hook.
                part.DestroyNotify2 += _ => OnPartClosing(doc);
            }
        }
    }
}
