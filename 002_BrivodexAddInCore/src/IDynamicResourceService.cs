/*
 * Declares icons as raw image bytes, in colour variants for optimization and feasibility states,
 * plus one colour value, SubtleGray, given as a string.
 */
namespace Brivodex.AddIn.Core
{
    public interface IDynamicResourceService
    {
        byte[] BlueOptimizationIcon { get; }
        byte[] GreenOptimizationIcon { get; }
        byte[] RedOptimizationIcon { get; }
        byte[] GreyOptimizationIcon { get; }
        byte[] GreyFeasibilityIcon { get; }
        byte[] RedFeasibilityIcon { get; }
        byte[] OrangeFeasibilityIcon { get; }
        byte[] GreenFeasibilityIcon { get; }
        string SubtleGray { get; }
    }
}
