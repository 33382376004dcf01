/*
 * Hosts the plugin inside SolidWorks through the xCAD add-in base class and wires the host's
 * events, commands and per-document panels to the shared services. Settings are chosen by the
 * DOTNET_ENVIRONMENT variable, and logging writes to a file and to the Windows event log. Startup
 * failures can be recorded even before the logger or settings exist. New and opened documents go
 * through StartDocument, and closing a part removes its entry by title from the context manager
 * and the analysis service. Each document gets a Context built by CreateContext. Command state,
 * clicks and the login button all read the login service and the active context through the shared
 * fields.
 */
using OneOf;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Framework.SolidWorks;
using SolidWorksAddIn.Framework.Windows;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI;
using SolidWorksAddIn.UI.Commands;
using SolidWorksAddIn.UI.Controls;
using SolidWorksAddIn.UI.ViewModels;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Util;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Service;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Updater;
using Xarial.XCad;
using Xarial.XCad.Base.Attributes;
using Xarial.XCad.SolidWorks;
using Xarial.XCad.SolidWorks.UI.Commands;
using Brivodex.AddIn.Core.Framework.Logging;
using Xarial.XCad.UI.Commands.Attributes;
using Xarial.XCad.UI.Commands.Structures;

namespace SolidWorksAddIn
{
    /// <summary>
    /// This is the main class for XCad add-in. Life cycle of this class is equal to life cycle of host CAD application
    /// </summary>
    [Guid("f33dc58d-bb98-49b9-a31e-8821c8b455c1"),
    ComVisible(true),
    DisplayName("Brivodex Plugin"),
     Description("Solidwork AddIn for directly communicating with Brivodex")]
    public partial class SwAddin : SwAddInEx
    {
        /// <summary>
        /// Keeps one Context per document. OnPartClosing removes entries by document title, and
        /// every handler asks ActiveContext for the current one and checks it for null.
        /// </summary>
        private ContextManager _contextManager;
        private OptimizationController _optimizationController;
        /// <summary>
        /// LogStartupException may fill this with FallbackAppSettings when startup fails before
        /// real settings were loaded.
        /// </summary>
        private IAppSettings _appSettings;
        private IErrorTracker _errorTracker;

        private Updater _updater;
        /// <summary>
        /// Can still be null when startup fails early. LogStartupException then builds a FileLogger
        /// by hand.
        /// </summary>
        private ILogger _logger;
        private AnalysisViewModelFactory _analysisViewModelFactory;
        private ILoggerFactory _loggerFactory;

        private SolidWorksService _swService;
        private ConstantResourceService _constantResourceService;
        private ILoginService _loginService;
        private AnalysisController _analysisController;

        /// <summary>
        /// True only while SolidWorks has an active document. The BrivodexAnalysis command state
        /// and the login button's can-execute check both read it, so the two enable and disable
        /// together.
        /// </summary>
        public bool IsLoginEnabled => Application.Sw.ActiveDoc != null;

        /// <summary>
        /// Registers COM function
        /// </summary>
        /// <param name="t">Instance of add-in class</param>
        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            // Registration is left entirely to the xCAD base class, which records the add-in under
            // this class's Guid attribute.
            SwAddInEx.RegisterFunction(t);
        }

        /// <summary>
        /// Unregister COM function
        /// </summary>
        /// <param name="t">Instance of add-in class</param>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            SwAddInEx.UnregisterFunction(t);
        }
        
        /// <summary>
        /// Builds one logger factory with two providers, a file logger and a Windows event log
        /// logger. Each takes its own level from settings, and GetLogLevel falls back to
        /// Information when a level name cannot be parsed.
        /// </summary>
        private ILoggerFactory ConfigureLogging(IAppSettings appSettings)
        {
            return LoggerFactory.Create(builder =>
            {
                // add file logger
                var logFileConfig = appSettings.Logging.Logfile;

                var defaultLogPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Brivodex",
                        "logs"
                    );

                // An empty or missing LogfilePath keeps the default
                // LocalApplicationData\Brivodex\logs folder. A configured path has environment
                // variables such as %TEMP% expanded first.
                var logFilePath = defaultLogPath;
                if (!string.IsNullOrEmpty(logFileConfig.LogfilePath))
                {
                    logFilePath = Environment.ExpandEnvironmentVariables(logFileConfig.LogfilePath);
                }

                // For example, "Debug" gives LogLevel.Debug, while a misspelt or empty value gives
                // Information.
                LogLevel logLevel = GetLogLevel(logFileConfig.LogLevel);

                builder.AddProvider(new FileLoggerProvider(logFilePath, logLevel));

                // add event logger 
                var eventLogConfig = appSettings.Logging.EventLog;
                var eventLogLevel = GetLogLevel(eventLogConfig.LogLevel);

                // The event log level is applied through Filter. With Warning configured,
                // Information and Debug entries are dropped, and Warning, Error and Critical
                // entries are written.
                var eventLogSettings = new Microsoft.Extensions.Logging.EventLog.EventLogSettings
                {
                    LogName = "Brivodex Plugin", // SW > System > Event viewer
                    SourceName = typeof(SwAddin).GetTypeInfo().Assembly.GetName().Name, // My assembly name
                    // dont use default log level because than appsettings.json is overridden silently
                    Filter = (_, level) => level >= eventLogLevel
                };

                builder.AddProvider(new Microsoft.Extensions.Logging.EventLog.EventLogLoggerProvider(eventLogSettings));
            });
        }

        /// <summary>
        /// Returns Information when the text is null, empty or not a LogLevel member. Enum.TryParse
        /// also accepts numeric text, so "4" yields Error.
        /// </summary>
        private LogLevel GetLogLevel(string rawLogLevel)
        {
            LogLevel logLevel = LogLevel.Information;
            if (Enum.TryParse(rawLogLevel, out LogLevel parsedLevel))
            {
                logLevel = parsedLevel;
            }

            return logLevel;
        }

        /// <summary>
        /// Must work however far startup got. Settings fall back to defaults, the tracker call is
        /// skipped while no tracker exists, and a logger is created directly if none is configured.
        /// The user always sees the message box.
        /// </summary>
        private void LogStartupException(Exception exception)
        {
            if (_appSettings == null)
            {
                _appSettings = new FallbackAppSettings();
            }

            // The null-conditional call is needed because the error tracker may not have been
            // created when the failure happened.
            _errorTracker?.Track(exception);

            var errorMessage = $"Critical Error during Plugin Startup:\n{exception.Message.WithStackTrace()}";
            // The hand-built FileLogger gets LogfilePath exactly as stored. It does not apply the
            // environment-variable expansion or the default folder that ConfigureLogging uses.
            if (_logger == null)
            {
                // Logger is not configured, needs to log by hand
                _logger = new FileLogger(_appSettings.Logging.Logfile.LogfilePath, GetLogLevel(_appSettings.Logging.Logfile.LogLevel));
            }
            _logger.LogCritical(errorMessage);
            // The box shows the same text as the log entry, stack trace included.
            Application.ShowMessageBox(errorMessage);
        }

        // We had issues loading the dependency dll therefore we have to trigger it manually
        private static void FixAssemblyResolvingForUnsafe()
        {
            // The handler runs only after the runtime's normal lookup fails. For the five listed
            // names it loads the DLL from the folder of the executing assembly, matching on the
            // simple name only, so the requested version is not compared. Any other name returns
            // null and is left unresolved by this handler. Each call to this method subscribes one
            // more handler.
            AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
            {
                // AssemblyName parses the full display name, for example "System.Memory,
                // Version=..., Culture=neutral, PublicKeyToken=...", so that Name holds just
                // "System.Memory" for the switch.
                var assemblyName = new AssemblyName(args.Name);
                switch (assemblyName.Name)
                {
                    case "System.Runtime.CompilerServices.Unsafe":
                        return Assembly.LoadFrom(
                            Path.Combine(
                                PathUtils.GetExecutingAssemblyPath(),
                                "System.Runtime.CompilerServices.Unsafe.dll"));
                    case "Microsoft.Bcl.AsyncInterfaces":
                        return Assembly.LoadFrom(
                            Path.Combine(
                                PathUtils.GetExecutingAssemblyPath(),
                                "Microsoft.Bcl.AsyncInterfaces.dll"));
                    case "System.Text.Json":
                        return Assembly.LoadFrom(
                            Path.Combine(
                                PathUtils.GetExecutingAssemblyPath(),
                                "System.Text.Json.dll"));
                    case "System.Resources.Extensions":
                        return Assembly.LoadFrom(
                            Path.Combine(
                                PathUtils.GetExecutingAssemblyPath(),
                                "System.Resources.Extensions.dll"));
                    case "System.Memory":
                        return Assembly.LoadFrom(
                            Path.Combine(
                                PathUtils.GetExecutingAssemblyPath(),
                                "System.Memory.dll"));
                    default:
                        return null;
                }
            };
        }

        /// <summary>
        /// Hands back either the loaded settings or the caught exception instead of throwing. The
        /// Exception branch can be turned into settings with LogStartupExceptionWithFallback.
        /// </summary>
        private OneOf<IAppSettings, Exception> LoadAppSettings()
        {
            try
            {
                var configFile = "";
                // The match is case-sensitive. "Local" selects local and "Development" selects
                // dev. Anything else, including an unset variable (null) or "development", selects
                // prod.
                var environmentOption = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
                switch (environmentOption)
                {
                    case "Local":
                        configFile = "local";
                        break;
                    case "Development":
                        configFile = "dev";
                        break;
                    default:
                        configFile = "prod";
                        break;
                }
                var appSettingsAccessor = new AppSettingsAccessor(configFile);
                var appSettings = appSettingsAccessor.GetAppSettings();
                return OneOf<IAppSettings, Exception>.FromT0(appSettings);
            }
            catch (Exception e)
            {
                // The Exception converts implicitly into the second case of the OneOf result.
                return e;
            }
        }

        /// <summary>
        /// Records the failure, then returns defaults so that startup can continue with
        /// FallbackAppSettings instead of stopping.
        /// </summary>
        private IAppSettings LogStartupExceptionWithFallback(Exception exception)
        {
            LogStartupException(exception);
            return new FallbackAppSettings();
        }

        /// <summary>
        /// Runs the action on a new single-threaded-apartment thread rather than on the calling
        /// thread. Join blocks the caller until the action returns, so the work is synchronous for
        /// the caller.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            var staThread = new Thread(
                () =>
                {
                    action();
                }
            );
            // Apartment state can only be set before Start. Calling it afterwards throws.
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
        }

        /// <summary>
        /// New documents take the same StartDocument path as opened ones, and the host is always
        /// told S_OK.
        /// </summary>
        private int OnFileNew(object newdoc, int doctype, string templatename)
        {
            StartDocument();
            return HResult.S_OK;
        }

        private int OnFileOpened(string filename)
        {
            StartDocument();
            return HResult.S_OK;
        }

        /// <summary>
        /// Uses the document title as the key for both the context manager and the analysis
        /// service. The title must match the key under which that document's context and analysis
        /// were stored.
        /// </summary>
        private int OnPartClosing(ModelDoc2 doc)
        {
            var title = doc.GetTitle();
            _contextManager.RemoveContext(title);
            AnalysisService.DeleteAnalysis(title);
            return HResult.S_OK;
        }

        private void ShowUpdatePopup()
        {
            // ShowDialog is modal and returns only after the update window closes.
            var popup = CreatePopupWindow(new UpdateWindow());
            popup.Control.DataContext = new UpdateViewModel(_updater, AnalysisService, _errorTracker, _loggerFactory.CreateLogger<UpdateViewModel>(), _constantResourceService);
            popup.ShowDialog();
        }

        public IAnalysisService AnalysisService { get; set; }

        #region Command Handling

        /// <summary>
        /// xCAD builds the toolbar command group from this enum. Title and Icon name the resource
        /// entries, and CommandSpacer puts a separator before About.
        /// </summary>
        [Title(typeof(Resources), nameof(Resources.AddIn_Title))]
        public enum Commands
        {
            [Title(typeof(Resources), nameof(Resources.Brivodex_PageTitle))]
            [Icon(typeof(ConstantResources), nameof(ConstantResources.brivodex_128))]
            BrivodexAnalysis,

            [Title(typeof(Resources), nameof(Resources.Brivodex_AboutTitle))]
            [Icon(typeof(ConstantResources), nameof(ConstantResources.about_128))]
            [CommandSpacer] About
        }

        [Title(typeof(Resources), nameof(Resources.AddIn_Title))]
        public enum ContextMenuCommands
        {
            [Title(typeof(Resources), nameof(Resources.Brivodex_SinglePartAnalysisTitle))]
            [Icon(typeof(ConstantResources), nameof(ConstantResources.brivodex_128))]
            ComponentAnalysis,
        }


        /// <summary>
        /// Any property change on the login service refreshes the active document's login message
        /// and state, then its analysis state. It does nothing when no context is active.
        /// </summary>
        private void OnLoginServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var context = _contextManager.ActiveContext();
            if (context == null)
            {
                return;
            }

            IAnalysisViewModel analysisViewModel = context.GetAnalysisViewModel();
            var loginViewModel = context.GetLoginViewModel();
            loginViewModel.Message = _loginService.ErrorMessage;
            loginViewModel.OnLoginStateChanged();

            analysisViewModel.OnAnalysisStateChanged();
        }


        /// <summary>
        /// ComponentAnalysis is enabled only for a logged-in user. Other values leave the state
        /// untouched.
        /// </summary>
        private void OnContextMenuStateResolve(ContextMenuCommands spec, CommandState state)
        {
            switch (spec)
            {
                case ContextMenuCommands.ComponentAnalysis:
                    state.Enabled = _loginService.UserInfo.IsUserLoggedIn;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Analysis needs an active document. About is always available.
        /// </summary>
        private void OnCommandStateResolve(Commands spec, CommandState state)
        {
            switch (spec)
            {
                case Commands.BrivodexAnalysis:
                    state.Enabled = IsLoginEnabled;
                    break;
                case Commands.About:
                    state.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Handles each selected component in turn: it activates the component's own document,
        /// opens the panel, and waits for that analysis before moving to the next.
        /// </summary>
        private async void OnContextMenuClick(ContextMenuCommands cmd)
        {
            switch (cmd)
            {
                case ContextMenuCommands.ComponentAnalysis:
                    var selection = ((ModelDoc2)Application.Sw.ActiveDoc).SelectionManager;
                    // The pattern test also rejects a null selection manager, which ends the
                    // handler without doing anything.
                    if (!(selection is SelectionMgr selectionManager))
                    {
                        return;
                    }


                    // The loop runs from 1 up to the count inclusive, using the one-based
                    // selection indices of the SolidWorks API.
                    for (var i = 1; i <= selectionManager.GetSelectedObjectCount2(0); i++)
                    {
                        // Selections that do not belong to a component come back as null from the
                        // cast and are skipped.
                        var component = selectionManager.GetSelectedObjectsComponent4(i, 0) as Component2;
                        if (component == null)
                        {
                            continue;
                        }

                        var model = (ModelDoc2) component.GetModelDoc();
                        // A lightweight or suppressed component has no model to analyse.
                        if (model == null)
                        {
                            continue;
                        }

                        int error = 0;
                        // The component's document has to become active because OnCommandClick and
                        // AnalyzeDocument both work on the active document. A positive error code
                        // means activation failed, so the component is logged and skipped.
                        Application.Sw.ActivateDoc2(model.GetPathName(), true, ref error);
                        if(error > 0)
                        {
                            _logger.LogError(string.Format(ConstantResources.LogMessage_OpenComponentError, error), MessageId.SwAddin.OpenComponentError);
                        }
                        else
                        {
                            OnCommandClick(Commands.BrivodexAnalysis);
                            // Awaiting here keeps the analyses in order, so each one finishes
                            // while its own document is still active.
                            await _analysisController.AnalyzeDocument();
                        }
                        
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(cmd), cmd, null);
            }
        }

        /// <summary>
        /// BrivodexAnalysis widens the feature manager pane and shows the per-document panel. About
        /// opens a modal dialog.
        /// </summary>
        private void OnCommandClick(Commands cmd)
        {
            switch (cmd)
            {
                case Commands.BrivodexAnalysis:
                    var model = (ModelDoc2)Application.Sw.ActiveDoc;
                    
                    // The pane only ever grows. With width 200 and setting 0 it becomes 350; with
                    // width 500 and setting 400 it stays 500.
                    var defaultWidth = 350;
                    if (_appSettings.Ui.BrivodexPropertyManager.DefaultWidth > 0)
                    {
                        defaultWidth = _appSettings.Ui.BrivodexPropertyManager.DefaultWidth;
                    }

                    var desiredWidth = Math.Max(model.GetFeatureManagerWidth(), defaultWidth);
                    model.SetFeatureManagerWidth(desiredWidth);

                    // Without an active context the pane is still widened, but no panel is shown.
                    var context = _contextManager.ActiveContext();
                    if(context != null)
                    {
                        // Saved credentials and the last login error are put into the page model
                        // before Show, so the panel opens with them already in place.
                        context.BrivodexPageModel.PrefillCredentials(_loginService.GetSavedCredentials());
                        context.BrivodexPageModel.LoginPage.LoginViewModel.Message = _loginService.ErrorMessage;
                        context.BrivodexPropertyPage.Show(context.BrivodexPageModel);

                    }

                    break;

                case Commands.About:
                    var popup = CreatePopupWindow(new AboutWindow());
                    popup.Control.DataContext = new AboutViewModel(AnalysisService, _errorTracker, _updater, _loggerFactory.CreateLogger<AboutViewModel>(), _constantResourceService);
                    popup.ShowDialog();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(cmd), cmd, null);
            }
        }
       

        /// <summary>
        /// Builds the object graph for one document: commands, view models, page model, property
        /// page and feature organizer. AnalysisService must be set first or this throws.
        /// Controllers, the login service and the error tracker are shared by all contexts.
        /// </summary>
        private Context CreateContext()
        {
            if (AnalysisService == null)
            {
                throw new NullReferenceException("Core cannot be null here");
            }

            var costCalculationViewModel = new CostCalculationViewModel(_loggerFactory.CreateLogger<CostCalculationViewModel>());
            var optimizeCommand = new OptimizeCommand(_optimizationController, _errorTracker, _loggerFactory.CreateLogger<OptimizeCommand>());
            // One instance per context, passed to both the optimization view model and the
            // analysis view model factory so that the two share it.
            var dynamicService = new DynamicResourceService();
            var optimizationOptionsViewModel = new OptimizationViewModel(optimizeCommand, _loginService, dynamicService, _constantResourceService);
            var analyzePartCommand = new AnalyzePartCommand(_analysisController, _errorTracker, _loggerFactory.CreateLogger<AnalyzePartCommand>());
            var exportCommand = new ExportCommand(_errorTracker, _loggerFactory.CreateLogger<ExportCommand>(), new PromptingFileSaver(), _contextManager);
            var discardResultsCommand = new DiscardResultsCommand(_errorTracker, _loggerFactory.CreateLogger<DiscardResultsCommand>(),  _contextManager, AnalysisService, _swService);
            var partInputFormViewModel =
                new PartInputFormViewModel(analyzePartCommand, exportCommand, discardResultsCommand);

            var analysisViewModel = _analysisViewModelFactory.Build(
                                                                        costCalculationViewModel, 
                                                                        optimizationOptionsViewModel, 
                                                                        partInputFormViewModel, 
                                                                        dynamicService, 
                                                                        _loginService);

            var pageModel = new BrivodexPageDataModel
            {
                LoginPage = new SolidWorksAddIn.UI.Pages.LoginPage
                {
                    LoginViewModel = new SolidWorksAddIn.UI.ViewModels.LoginViewModel(_errorTracker, _loggerFactory.CreateLogger<SolidWorksAddIn.UI.Pages.LoginPage>(), _loginService, _constantResourceService),
                },
                AnalysisPage = new SolidWorksAddIn.UI.Pages.AnalysisPage
                {
                    AnalysisViewModel = analysisViewModel,
                },
            };

            // The login button is enabled only while a document is open, matching the
            // BrivodexAnalysis command state.
            pageModel.LoginPage.LoginViewModel.LoginButtonClick = new RelayCommand(LoginAction, _errorTracker,
                _loggerFactory.CreateLogger<LoginViewModel>(),
                _ => IsLoginEnabled,
                "LoginCommand");

            // xCAD creates the property manager page from the data model type. Show is later
            // called on it with the page model.
            var brivodexPage = CreatePage<BrivodexPageDataModel>();

            // When a user is already logged in, profile information is requested for the new
            // context. Otherwise nothing is fetched here.
            if (_loginService.UserInfo.IsUserLoggedIn)
            {
                _analysisController.FetchAnalysisProfileInfos();
            }

            // The feature organizer and its color provider are both built from the same
            // application settings.
            var featureOrganizer = new SolidworksFeatureOrganizer(
                _appSettings,
                new SolidworksColorProvider(_appSettings, _loggerFactory.CreateLogger<SolidworksColorProvider>()));
            return new Context(pageModel, brivodexPage, featureOrganizer);

        }

        /// <summary>
        /// Toggles the session. A logged-in user is logged out, and the credentials are cleared
        /// when a context exists. Otherwise a login is attempted with the active context's username
        /// and password, and nothing happens without a context.
        /// </summary>
        private void LoginAction(object parameter)
        {
            var context = _contextManager.ActiveContext();

            if (_loginService.UserInfo.IsUserLoggedIn)
            {
                _loginService.Logout();
                if (context != null)
                {
                    context.BrivodexPageModel.ClearCredentials();
                }
            }
            else
            {
                if (context == null)
                {
                    return;
                }
                _loginService.Login(context.GetLoginViewModel().Username, context.GetLoginViewModel().Password);
            }
        }

        #endregion
    }
}
