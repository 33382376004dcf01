namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class CostCalculation
    {
        
    }

    public class SuccessfulCostCalculation : CostCalculation
    {
        public string Currency;
        public double TotalCosts;
        public byte[] Icon { get; set; }
        public Costs Material { get; set; }
        public Costs Scrap { get; set; }
        public Costs Cutting { get; set; }
        public Costs Bending { get; set; }
        public Costs Welding { get; set; }

        /// <summary>
        /// Material, Scrap, Cutting, Bending and Welding must be non-null here, since Equals is
        /// called on each of them. Icon goes through object.Equals, so two byte arrays with equal
        /// contents but different instances count as unequal.
        /// </summary>
        protected bool Equals(SuccessfulCostCalculation other) =>
            Currency == other.Currency &&
            TotalCosts.Equals(other.TotalCosts) &&
            Equals(Icon, other.Icon) &&
            Material.Equals(other.Material) &&
            Scrap.Equals(other.Scrap) &&
            Cutting.Equals(other.Cutting) &&
            Bending.Equals(other.Bending) &&
            Welding.Equals(other.Welding);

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

            // Comparing exact runtime types keeps a subclass instance from ever equalling a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SuccessfulCostCalculation) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing. Currency
            // and the five Costs must be non-null, and Icon is hashed by reference, consistent
            // with Equals.
            unchecked
            {
                var hashCode = Currency.GetHashCode();
                hashCode = (hashCode * 397) ^ TotalCosts.GetHashCode();
                hashCode = (hashCode * 397) ^ (Icon != null ? Icon.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Material.GetHashCode();
                hashCode = (hashCode * 397) ^ Scrap.GetHashCode();
                hashCode = (hashCode * 397) ^ Cutting.GetHashCode();
                hashCode = (hashCode * 397) ^ Bending.GetHashCode();
                hashCode = (hashCode * 397) ^ Welding.GetHashCode();
                return hashCode;
            }
        }
    }
    
    public class ObfuscatedCostCalculation : CostCalculation
    {
        
    }
}
