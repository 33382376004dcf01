using System.Net;
using System.Reflection;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;
using Brivodex.AddIn.Core.Service;
using BrivodexService;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Controller;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// The add-in started through its start on the stand-in SolidWorks with the local settings, as
/// the host example starts it. The objects the start created are read from its fields.
/// </summary>
internal sealed class StartedAddIn : IDisposable
{
    /// <summary>
    /// The service stand-in on the port that appsettings.local.yml names.
    /// </summary>
    private static readonly Lazy<BrivodexServiceStandIn> Service = new(() => new BrivodexServiceStandIn(5089));

    /// <summary>
    /// The start reads DOTNET_ENVIRONMENT process-wide, so the test classes that start the add-in
    /// run one after the other.
    /// </summary>
    public const string Collection = "Started add-in";

    public StartedAddIn(string? environment = "Local")
    {
        _ = Service.Value;
        Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", environment);
        // The user has switched on 3D Interconnect.
        Sw.SetUserPreferenceToggle(691, true);
        AddIn.ConnectToSW(Sw, 0);
    }

    public SldWorks Sw { get; } = new();
    public SwAddin AddIn { get; } = new();
    public ILoginService LoginService => Field<ILoginService>("_loginService");
    public ContextManager ContextManager => Field<ContextManager>("_contextManager");
    public IContext ActiveContext => ContextManager.ActiveContext()!;

    public T Field<T>(string name) =>
        (T)typeof(SwAddin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(AddIn);

    /// <summary>
    /// Opens a part of the stand-in: each line names a body, a "material:" line its material.
    /// </summary>
    public ModelDoc2 OpenPart(params string[] lines)
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sldprt");
        File.WriteAllLines(file, lines);
        return Sw.Open(file);
    }

    /// <summary>
    /// Signs in from the login group of the active document's page, with the groups that the test
    /// grants the user.
    /// </summary>
    public void Login(string user, params string[] groups)
    {
        var cognito = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), RegionEndpoint.EUCentral1);
        foreach (var group in groups)
        {
            cognito.AdminAddUserToGroupAsync(new AdminAddUserToGroupRequest { Username = user, GroupName = group }).Wait();
        }

        var loginViewModel = ActiveContext.GetLoginViewModel();
        loginViewModel.Username = user;
        loginViewModel.Password = new NetworkCredential("", user.Split('@')[0] + "-password").SecurePassword;
        ClickLoginButton();

        // The profiles arrive after the login, as the page shows them.
        var profiles = ActiveContext.GetAnalysisViewModel().PartInputViewModel.AnalysisProfileInfos;
        for (var i = 0; i < 100 && LoginService.UserInfo.IsUserLoggedIn && profiles.Count == 0; i++)
        {
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// What the login button's command runs: login when signed out, logout when signed in.
    /// </summary>
    public void ClickLoginButton() =>
        typeof(SwAddin).GetMethod("LoginAction", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(AddIn, [null]);

    public void Dispose() => AddIn.DisconnectFromSW();
}
