/*
 * Coordinates sign-in and per-document analysis behind ICore. One HttpService with a 30-second
 * timeout is handed to the login facade, the analysis API and every analysis facade, so all of
 * their requests go through that one instance. Analysis facades are kept per document id: they are
 * created on first use, replaced by ResetAnalysis and dropped by DeleteAnalysis. Analysis and
 * optimization calls that report an expired security token get one token refresh and one more
 * attempt. Property changes from the login facade and from each analysis facade are filtered and
 * re-raised as LoginStateChanged and AnalyzingStateChanged, with this object as the sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Brivodex.AddIn.Core.Config;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.ServiceCommunication;
using Brivodex.AddIn.Core.Util;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Services;
using OneOf;
using OneOf.Types;
using AnalysisState = Brivodex.AddIn.Core.ServiceCommunication.AnalysisState;
using ConstantResources = Brivodex.AddIn.Core.Properties.ConstantResources;

namespace Brivodex.AddIn.Core
{
    public class Core : ICore
    {
        private readonly LoginFacade _loginFacade;
        private readonly MaterialMapper _materialMapper;
        private readonly IAnalysisApi _analysisApi;
        private readonly IHttpService _httpService = new HttpService { Timeout = TimeSpan.FromSeconds(30) };


        /// <summary>
        /// Keyed by the document id given to the public methods. The default comparer matches keys
        /// case-sensitively, so ids that differ only in letter case get separate facades.
        /// </summary>
        private readonly Dictionary<string, AnalysisFacade> _analysisFacades = new Dictionary<string, AnalysisFacade>();

        /// <summary>
        /// These URIs are built while the object is constructed, so a malformed resource value
        /// makes the constructor throw UriFormatException.
        /// </summary>
        public Uri UserRegistrationUri { get; } = new Uri(ConstantResources.Brivodex_RegistrationUri);
        public Uri ManufacturingProfileUri { get; } = new Uri(ConstantResources.Brivodex_ManufacturingProfileUri);
        public Uri SubscriptionUri { get; } = new Uri(ConstantResources.Brivodex_SubscriptionPlanUri);
        public Uri EulaUri { get; } = new Uri(ConstantResources.Brivodex_EulaUri);
        public Uri HelpUri { get; } = new Uri(ConstantResources.Brivodex_HelpUri);
        public Uri DownloadsUri { get; } = new Uri(ConstantResources.Brivodex_DownloadsUri);
        public Uri ChangelogUri { get; } = new Uri(ConstantResources.Brivodex_ChangelogUri);
        

        public Core(IAppSettings appSettings)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                CoreLogger.Log = new WindowsLog(typeof(Core), appSettings);
            }
            _loginFacade = new LoginFacade(_httpService, appSettings.Cognito.ClientId, appSettings.Cognito.PoolId);
            // This handler is attached before any login can happen, so the first UserInfo change
            // already reaches LoginStateChanged.
            _loginFacade.PropertyChanged += OnLoginPropertyChanged;

            _materialMapper = new MaterialMapper(appSettings.MaterialMappingConfigPath);
            _analysisApi = new AnalysisApi(_httpService, appSettings);
        }

        public string LoginErrorMessage => _loginFacade.ErrorMessage;

        public Uri FeedbackMailToUri
        {
            get
            {
                var mailRecipient = ConstantResources.Brivodex_Feedback_MailToRecipient;
                var mailSubject = Resources.Brivodex_Feedback_MailToSubject;
                var mailBody = Resources.Brivodex_Feedback_MailToBody;

                // The subject and body are percent-escaped so that spaces and line breaks stay
                // valid in the query string. The recipient is inserted as it is.
                return new Uri($"mailto:{mailRecipient}?subject={Uri.EscapeDataString(mailSubject)}&body={Uri.EscapeDataString(mailBody)}");
            }
        }

        public UserInfo UserInfo => _loginFacade.UserInfo;
                
        public AnalysisState GetAnalysisState(string docId)
        {
            return GetAnalysisFacade(docId).AnalysisState;
        }

        public void SaveCredentials(string username, SecureString password) => _loginFacade.SaveCredentials(username, password);

        public NetworkCredential GetSavedCredentials() => _loginFacade.GetSavedCredentials();

        public void TryAutoLogin()
        {
            var credentials = _loginFacade.GetSavedCredentials();
            // Login runs only when both a saved user name and a non-empty saved password exist;
            // otherwise nothing is called.
            if (!string.IsNullOrEmpty(credentials.UserName) && credentials.SecurePassword.Length > 0)
            {
                Login(credentials.UserName, credentials.SecurePassword);
            }
        }

        public void Login(string loginUsername, SecureString loginPassword)
        {
            _loginFacade.Login(loginUsername, loginPassword);
            // Credentials are saved only after the facade reports a logged-in user, so a rejected
            // login does not overwrite the stored pair.
            if (UserInfo.IsUserLoggedIn)
            {
                SaveCredentials(loginUsername, loginPassword);
            }
        }

        public void Logout()
        {
            _loginFacade.Logout();
        }

        public event EventHandler<PropertyChangedEventArgs> LoginStateChanged;
        public event EventHandler<AnalysisStateChangedEventArgs> AnalyzingStateChanged;

        public async Task<OneOf<AnalysisFacade, Error>> AnalyzeFile(string tempFilePath, Material material, int batchSize, string originalDocId)
        {
            //Run auto mapper if mapping is necessary
            if (material.NeedsMapping)
            {
                _materialMapper.Map(material);
            }

            // Mapping runs first, so the facade receives the material after Map has had a chance
            // to change it. The retry result is not inspected here: the document's facade is
            // returned either way, and its state and error text can be read through
            // GetAnalysisState and GetAnalysisError.
            var facade = GetAnalysisFacade(originalDocId);
            await AnalyzeWithRetry(() => facade.AnalyzeFile(tempFilePath, material.AnalyzeMaterial, batchSize));
        
            return facade;
        }

        /// <summary>
        /// Runs the call once and passes success or error straight through; only an expired-token
        /// result goes to RetryAnalysis. Every Match branch produces a task, which is why there is
        /// an outer await.
        /// </summary>
        private async Task<OneOf<Success, Error>> AnalyzeWithRetry(Func<Task<OneOf<Success, SecurityTokenExpiredException, Error>>> analyzeFile)
        {
            return await (await analyzeFile())
                .Match<Task<OneOf<Success, Error>>>(
                    success => Task.FromResult<OneOf<Success, Error>>(success),
                    securityTokenExpired => RetryAnalysis(securityTokenExpired, analyzeFile),
                    error => Task.FromResult<OneOf<Success, Error>>(error)
                );
        }

        /// <summary>
        /// If the token cannot be refreshed, the original expired-token exception is thrown.
        /// Otherwise the call is made exactly once more, and a second expiry becomes default(Error)
        /// instead of another retry, so there are at most two attempts.
        /// </summary>
        private async Task<OneOf<Success, Error>> RetryAnalysis(SecurityTokenExpiredException error, Func<Task<OneOf<Success, SecurityTokenExpiredException, Error>>> analyzeFile)
        {
            if (!_loginFacade.TryRefreshToken())
                throw error;

            return (await analyzeFile())
                .Match<OneOf<Success, Error>>(
                    success => success,
                    _ => default(Error),
                    err => err
                );
        }

        public async Task<OneOf<AnalysisFacade, Error>> OptimizePart(string partId, string originalDocId)
        {
            var facade = GetAnalysisFacade(originalDocId);
            var success = await AnalyzeWithRetry(() => facade.OptimizePart(partId, originalDocId));
        
            return success.Match<OneOf<AnalysisFacade, Error>>(
                _ => facade,
                error => error
            );
        }
    
        public void CancelAnalysis(string docId)
        {
            GetAnalysisFacade(docId).CancelAnalysis();
        }

        public void ResetAnalysis(string docId)
        {
            // Overwrites any existing facade for this id with a new subscribed one, so later calls
            // for the document start from a fresh analysis state.
            _analysisFacades[docId] = new AnalysisFacade(_httpService, docId, _analysisApi);
            _analysisFacades[docId].AnalysisStateChanged += OnAnalysisPropertyChanged;
        }

        public void DeleteAnalysis(string docId)
        {
            if (_analysisFacades.ContainsKey(docId))
            {
                _analysisFacades.Remove(docId);
            }
        }

        public string GetAnalysisError(string originalDocId)
        {
            // An unknown id returns an empty string and, unlike GetAnalysisState, does not create
            // a facade.
            return _analysisFacades.TryGetValue(originalDocId, out var value) ? value.ErrorMessage : string.Empty;
        }

        private AnalysisFacade GetAnalysisFacade(string docId)
        {
            // Creates and subscribes a facade the first time an id is seen. AnalyzeFile,
            // OptimizePart, GetAnalysisState and CancelAnalysis all pass through here, so any of
            // them can create one.
            if(!_analysisFacades.ContainsKey(docId))
            {
                var analysisFacade = new AnalysisFacade(_httpService, docId, _analysisApi);
                analysisFacade.AnalysisStateChanged += OnAnalysisPropertyChanged;
                _analysisFacades.Add(docId, analysisFacade);
            }
            return _analysisFacades[docId];
        }
    
        private void OnAnalysisPropertyChanged(object sender, AnalysisStateChangedEventArgs e)
        {
            // Only changes named AnalysisState are forwarded. The original args are passed on, so
            // subscribers still receive the DocumentId.
            if (e.PropertyName == nameof(AnalysisState))
            {
                AnalyzingStateChanged?.Invoke(this, e);
            }        
        }
            
        private void OnLoginPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserInfo))
            {
                LoginStateChanged?.Invoke(this, e);
            }
        }
    }
}
