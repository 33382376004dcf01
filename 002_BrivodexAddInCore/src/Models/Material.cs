using Brivodex.AddIn.Core.Properties;

namespace Brivodex.AddIn.Core.Models
{
    public abstract class Material
    {
        /// <summary>
        /// This is false unless set. Nothing in this type changes it.
        /// </summary>
        public bool NeedsMapping { get; set; } = false;

        /// <summary>
        /// The default material to analyze
        /// </summary>
        public string AnalyzeMaterial { get; set; } = ConstantResources.Material_Steel;
    }
}
