/*
 * Checks what the page of an opened part shows: login captions and credential state, whether
 * optimization is offered, localized-text refresh, and the cost breakdown. Each test opens a part
 * so an active context exists. Analyses are built by hand and pushed into the view model, and
 * expected texts come from the resource classes.
 */
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Model.Analysis;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.Localization;
using SolidWorksAddIn.UI.ViewModels;
using Xunit;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// What the page of an opened part shows, derived from the login and the analysis.
/// </summary>
[Collection(StartedAddIn.Collection)]
public class PageViewModelTests : IDisposable
{
    private readonly StartedAddIn _host = new();
    /// <summary>
    /// Supplies the expected localized texts that the view models also display.
    /// </summary>
    private readonly ConstantResourceService _texts = new();

    public PageViewModelTests()
    {
        _host.OpenPart("Bracket");
    }

    /// <summary>
    /// Looked up on every access, so it always belongs to the part opened in the constructor.
    /// </summary>
    private IAnalysisViewModel AnalysisViewModel => _host.ActiveContext.GetAnalysisViewModel();

    public void Dispose() => _host.Dispose();

    [Fact]
    public void LoginViewModelFollowsLoginAndLogout()
    {
        var login = _host.ActiveContext.GetLoginViewModel();
        Assert.Equal(Resources.Login_LoginButtonCaption, login.LoginButtonCaption);

        _host.Login("alice@example.com");
        Assert.True(login.IsLoggedIn);
        Assert.False(login.CanEditCredentials);
        Assert.Equal(Resources.Login_LogoutButtonCaption, login.LoginButtonCaption);

        // When signed in, the button's action logs out. The username and password must then be
        // cleared.
        _host.ClickLoginButton();
        Assert.False(login.IsLoggedIn);
        Assert.True(login.CanEditCredentials);
        Assert.Equal(Resources.Login_LoginButtonCaption, login.LoginButtonCaption);
        Assert.Equal(string.Empty, login.Username);
        Assert.Equal(0, login.Password.Length);
    }

    [Fact]
    public void OptimizationIsOfferedOnlyWithItsPermissionAndUntilLoaded()
    {
        var analysis = new Analysis("Bracket") { AnalysisState = AnalysisState.Finished };
        analysis.Optimization.State = OptimizationResultState.Success;
        analysis.Optimization.Suggestions.Add(new Suggestion { Title = "Suggestion 1" });
        var optimization = AnalysisViewModel.OptimizationViewModel;
        var raised = new List<string>();
        ((System.ComponentModel.INotifyPropertyChanged)optimization).PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        _host.Login("alice@example.com");
        AnalysisViewModel.UpdateAnalysis(analysis);
        // Without the optimization group, the subtitle shows the restricted header and an upgrade
        // hint, and no button is offered.
        Assert.Equal(Resources.TabSubHeaderObfuscated, optimization.OptimizationSubTitle);
        Assert.Equal(_texts.OptimizationUpgradeHint, optimization.OptimizationExplanation);
        Assert.False(optimization.ShowOptimizationButton);

        // Cleared so that only notifications caused by the change of groups are checked.
        raised.Clear();
        _host.ClickLoginButton();
        _host.Login("erin@example.com", "optimization");
        Assert.Contains(nameof(optimization.HasError), raised);
        Assert.Contains(nameof(optimization.OptimizationSubTitleColor), raised);
        Assert.Equal(_texts.OptimizationPotentialText, optimization.OptimizationSubTitle);
        Assert.Equal(_texts.OptimizationPotentialExplanation, optimization.OptimizationExplanation);
        Assert.True(optimization.ShowOptimizationButton);

        // Only the model flag changes, without another UpdateAnalysis. The button state is
        // therefore read through to the analysis object.
        analysis.Optimization.OptimizationIsLoaded = true;
        Assert.False(optimization.ShowOptimizationButton);
    }

    [Fact]
    public void ChangingTheLanguageRefreshesTheLocalizedTexts()
    {
        var texts = TranslationSource.Instance;
        var refreshed = false;
        // Any notification counts, since a culture change must refresh every bound text.
        texts.PropertyChanged += (_, _) => refreshed = true;
        try
        {
            texts.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            Assert.True(refreshed);
        }
        finally
        {
            // The translation source is a shared singleton, so the culture is reset even when the
            // assertion fails.
            texts.CurrentCulture = null;
        }
    }

    [Fact]
    public void CostsShowTheTrackedBreakdownOrTheUpgradeHint()
    {
        var costs = AnalysisViewModel.CostCalculationViewModel;
        // The parts sum to the total: 6 + 1 + 2 + 1 + 0 = 10.
        var tracked = new Analysis("Bracket")
        {
            CostCalculation = new SuccessfulCostCalculation
            {
                Currency = "EUR",
                TotalCosts = 10,
                Material = new Costs { TotalCosts = 6 },
                Scrap = new Costs { TotalCosts = 1 },
                Cutting = new Costs { TotalCosts = 2 },
                Bending = new Costs { TotalCosts = 1 },
                Welding = new Costs { TotalCosts = 0 },
            }
        };

        AnalysisViewModel.UpdateAnalysis(tracked);
        Assert.True(costs.DisplayCostCalculation);
        Assert.False(costs.DisplayObfuscatedCostCalculation);
        // Formatted with two decimals in the current culture, then the currency code.
        Assert.Equal($"{10.0:0.00} EUR", costs.TotalCosts);
        // Material is 6 of 10 in total, which gives a share of 60.
        Assert.Equal(new CostFactor(Resources.CostCalculation_CostFactor_Material, 6, 60), costs.CostFactors[0]);
        // A factor is kept for each of the five cost kinds, welding included, even though its cost
        // is 0.
        Assert.Equal(5, costs.CostFactors.Count);

        // A calculation of the other kind replaces the previous one, and the breakdown must then
        // empty.
        AnalysisViewModel.UpdateAnalysis(new Analysis("Bracket") { CostCalculation = new ObfuscatedCostCalculation() });
        Assert.True(costs.DisplayObfuscatedCostCalculation);
        Assert.Equal(Resources.TabSubHeaderObfuscated, costs.TabSubHeader);
        Assert.Empty(costs.CostFactors);
    }
}
