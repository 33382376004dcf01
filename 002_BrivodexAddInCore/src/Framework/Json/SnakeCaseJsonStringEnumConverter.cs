/*
 * Converts enums to and from lower snake_case strings; the true argument also lets integer values
 * be read and written.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Brivodex.AddIn.Core.Framework.Json
{
    public class SnakeCaseJsonStringEnumConverter: JsonStringEnumConverter
    {
        public SnakeCaseJsonStringEnumConverter(): base(JsonNamingPolicy.SnakeCaseLower, true)
        {
            
        }
    }
}
