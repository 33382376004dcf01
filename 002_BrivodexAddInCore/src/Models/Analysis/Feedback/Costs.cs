/*
 * Display-side cost figures split into total, preparation and processing; CostsDto.ToCosts fills
 * them.
 */
namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class Costs
    {
        public double TotalCosts { get; set; }
        public double PreparationCosts { get; set; }
        public double ProcessingCosts { get; set; }
    }
}
