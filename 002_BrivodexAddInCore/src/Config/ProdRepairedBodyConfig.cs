namespace Brivodex.AddIn.Core.Config
{
    public class ProdRepairedBodyConfig : IColorConfig
    {
        /// <summary>
        /// hex-color corresponding to the default blue.
        /// </summary>
        public string Color => "#0073FF";
        /// <summary>
        /// Half transparency for repaired bodies.
        /// </summary>
        public double Transparency => 0.5;
    }
}
