/*
 * Holds the base address of the remote API in a public static field that any code can reassign.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ApiUrlConfig
    { 
        public ApiUrlConfig()
        {
        }

        public static string BrivodexApiUrl = "https://api.brivodex.example";
    }
}
