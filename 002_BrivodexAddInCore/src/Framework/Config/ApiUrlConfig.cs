/*
 * Holds the API base URL in a mutable static field that FallbackAppSettings reads each time it is
 * asked.
 */
namespace Brivodex.AddIn.Core.Framework.Config
{
    public class ApiUrlConfig
    {
        public static string BrivodexApiUrl = "https://api.vendor-service.example";
    }
}
