/*
 * Colour for warning areas, given as a hex string with transparency value 1.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdWarningAreaConfig : IColorConfig
    {
        public string Color => "#DC143C"; 

        public double Transparency => 1;
    }
}
