/*
 * Production settings for the property manager, fixing DefaultWidth at 350.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdBrivodexPropertyManagerConfig : IBrivodexPropertyManagerConfig
    {
        public int DefaultWidth => 350;
    }
}
