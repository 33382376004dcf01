/*
 * State and type enumerations for the API data transfer objects; none sets explicit values, so
 * each member's number is its position, starting at zero.
 */
namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public enum ResultState
    {
        None,
        Pending,
        Finished,
        Broken
    }

    public enum ResultType
    {
        SheetMetal,
        NonSheetMetal,
        Water_Tightness,
        Activate_Service,
        Product_Fee
    }

    public enum OptimizationResultState
    {
        Undefined,
        Pending,
        Success,
        Error,
        NotOptimizable
    }

    public enum CostCalculationStatus
    {
        Tracked,
        Obfuscated
    }
}
