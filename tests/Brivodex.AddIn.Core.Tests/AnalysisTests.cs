using System.Net;
using System.Net.Sockets;
using Brivodex.AddIn.Core.Api;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.Auth;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Model.AnalysisProfile;
using Brivodex.AddIn.Core.Model.Material;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Service;
using BrivodexService;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Brivodex.AddIn.Core.Tests;

public class AnalysisTests
{
    private static readonly Lazy<BrivodexServiceStandIn> Service = new(() =>
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ApiUrlConfig.BrivodexApiUrl = $"http://127.0.0.1:{port}";
        return new BrivodexServiceStandIn(port);
    });

    private readonly HttpService _httpService = new();
    private readonly JsonConverter _jsonConverter = new(new JsonSerializerOptionsProvider().SnakeCase(), new EmptyTracker());
    private readonly IAppSettings _settings;
    private readonly LoginService _loginService;
    private readonly AnalysisService _analysisService;
    /// <summary>
    /// Each test instance gets a fresh GUID folder, so instances do not share a part file. The name
    /// bracket.stp is the one the export assertion expects.
    /// </summary>
    private readonly string _partFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "bracket.stp");

    public AnalysisTests()
    {
        _ = Service.Value;
        _settings = new FallbackAppSettings();
        var errorContext = new ErrorContext();
        var authService = new AwsCognitoAuthService(_httpService, _jsonConverter, _settings, NullLogger.Instance);
        _loginService = new LoginService(authService, errorContext, NullLogger.Instance, new InMemoryCredentialsRepository(), new AuthenticationEvent());
        _analysisService = new AnalysisService(_httpService, errorContext, new EmptyTracker(), new HttpService(), _loginService,
            new AnalysisApi(_httpService, _settings, _jsonConverter), NullLogger.Instance, new FileReader());
        Directory.CreateDirectory(Path.GetDirectoryName(_partFile)!);
        // Writes 300 identical lines; the resulting file size feeds the expected cost in
        // GrantedGroupsShowTrackedCostsAndIssues.
        File.WriteAllText(_partFile, string.Join(Environment.NewLine, Enumerable.Repeat("Bracket body", 300)));
    }

    private void Login(string user, params string[] groups)
    {
        foreach (var group in groups)
        {
            LoginTests.GrantGroup(user, group);
        }
        _loginService.Login(user, new NetworkCredential("", user.Split('@')[0] + "-password").SecurePassword);
    }

    private Analysis Analyze() =>
        _analysisService.AnalyzeFileWithRetry(_partFile, BrivodexMaterial.Steel, 3, "bracket", "standard").Result.AsT0;

    [Fact]
    public void UnpaidAnalysisIsFinishedWithObfuscatedResults()
    {
        Login("alice@example.com");

        var analysis = Analyze();

        Assert.Equal(AnalysisState.Finished, analysis.AnalysisState);
        Assert.NotEmpty(analysis.AnalysisId);
        Assert.Equal(ResultType.SheetMetal, analysis.PartType);
        Assert.Equal("steel", analysis.AnalysisData.Values.Single().Value);
        Assert.Equal(3, analysis.BatchSize);
        Assert.Equal(2, analysis.Feasibility.Warnings.Count);
        Assert.Equal(2, analysis.IssueFilesLocalPaths.Count);
        // Every issue file and the repaired file must equal the uploaded part byte for byte.
        Assert.All(analysis.IssueFilesLocalPaths.Append(analysis.RepairedFileLocalPath),
            path => Assert.Equal(File.ReadAllBytes(_partFile), File.ReadAllBytes(path)));
        Assert.Equal("bracket.stp", analysis.Export.FileName);
        Assert.Contains("\"sheet_metal\"", analysis.Export.Content);
        Assert.IsType<ObfuscatedCostCalculation>(analysis.CostCalculation);
        Assert.True(analysis.IsObfuscatedAnalysis);
    }

    [Fact]
    public void GrantedGroupsShowTrackedCostsAndIssues()
    {
        Login("bob@example.com", "cost-calculation", "analysis");

        var analysis = Analyze();

        var costs = Assert.IsType<SuccessfulCostCalculation>(analysis.CostCalculation);
        var size = new FileInfo(_partFile).Length;
        // The expected total is the size in KiB plus 40/3, compared to 6 decimals. With a
        // one-character newline the file is 300·12 + 299 = 3899 bytes, giving 3.8076 + 13.3333 ≈
        // 17.1410; with a two-character newline it is 4198 bytes.
        Assert.Equal(size / 1024.0 + 40.0 / 3, costs.TotalCosts, 6);
        Assert.Equal("EUR", costs.Currency);
        Assert.False(analysis.IsObfuscatedAnalysis);
        Assert.Equal(string.Format(Resources.Feasibility_MultipleWarnings, 2), analysis.Feasibility.WarningsText);
        Assert.Equal(Resources.Issue_bend_angle_too_small_description, analysis.Feasibility.Warnings[0].Description);
        Assert.Contains(Resources.Issue_minimum_flange_length_not_reached_description, analysis.Feasibility.DesignAdviceDescription);
    }

    [Fact]
    public void OptimizationAfterAnalysisLoadsSuggestions()
    {
        Login("erin@example.com", "optimization");
        Analyze();

        // Uses the same key "bracket" as the analysis just run, so the optimization follows that
        // analysis.
        var analysis = _analysisService.OptimizePartWithRetry("bracket").Result.AsT0;

        Assert.Equal(OptimizationResultState.Success, analysis.Optimization.State);
        Assert.Equal(["20% cost saving", "10% cost saving"], analysis.Optimization.Suggestions.Select(s => s.CostSaving));
        Assert.Equal(2, analysis.SuggestionFilesLocalPaths.Count);
        Assert.Equal(File.ReadAllBytes(_partFile), File.ReadAllBytes(analysis.SuggestionFilesLocalPaths[1]));
    }

    [Fact]
    public void ProfilesOfTheSignedInUser()
    {
        Login("alice@example.com");

        var profiles = new AnalysisProfileApi(_httpService, _settings, _jsonConverter).GetAnalysisProfileInfo().Result.AsT0;

        Assert.Equal("alice@example.com", profiles.UserId);
        // The order is checked as well: Standard comes before Laser cutting only.
        Assert.Equal([new AnalysisProfileInfo("Standard", "standard"), new AnalysisProfileInfo("Laser cutting only", "laser-only")], profiles.ProfileInfos);
    }

    [Fact]
    public void AnalysisErrorPaths()
    {
        // This instance's LoginService has not signed anyone in yet, so the call takes the error
        // case, and the key must not be left Running.
        var signedOut = _analysisService.AnalyzeFileWithRetry(_partFile, BrivodexMaterial.Steel, 1, "signed-out", "standard").Result;
        Assert.True(signedOut.IsT1);
        Assert.NotEqual(AnalysisState.Running, _analysisService.GetAnalysisState("signed-out"));

        Login("alice@example.com");
        // The path does not exist, so the state for its key ends as Error with the not-analyzable
        // message.
        var unreadable = _analysisService.AnalyzeFileWithRetry(_partFile + ".missing", BrivodexMaterial.Steel, 1, "unreadable", "standard").Result;
        Assert.True(unreadable.IsT1);
        Assert.Equal(AnalysisState.Error, _analysisService.GetAnalysisState("unreadable"));
        Assert.Equal(Resources.Analysis_PartNotAnalyzable, _analysisService.GetAnalysisError("unreadable"));
    }
}
