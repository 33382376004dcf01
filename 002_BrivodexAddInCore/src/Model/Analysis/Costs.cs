/*
 * Three cost figures for one cost item, with value equality. Two instances are equal only when
 * they share a runtime type and all three doubles compare equal. The hash mixes the same three
 * values.
 */
namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class Costs
    {
        public double TotalCosts { get; set; }
        public double PreparationCosts { get; set; }
        public double ProcessingCosts { get; set; }

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, unlike ==, so two cost objects holding NaN
        /// still compare equal.
        /// </summary>
        protected bool Equals(Costs other) =>
            TotalCosts.Equals(other.TotalCosts) &&
            PreparationCosts.Equals(other.PreparationCosts) &&
            ProcessingCosts.Equals(other.ProcessingCosts);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Costs) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = TotalCosts.GetHashCode();
                hashCode = (hashCode * 397) ^ PreparationCosts.GetHashCode();
                hashCode = (hashCode * 397) ^ ProcessingCosts.GetHashCode();
                return hashCode;
            }
        }
    }
}
