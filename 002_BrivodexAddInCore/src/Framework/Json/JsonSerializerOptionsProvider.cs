/*
 * Each call builds a new options instance, so callers can change their copy without touching
 * others'. One uses lower snake_case property names, the other camelCase, and both write indented
 * JSON.
 */
using System.Text.Json;

namespace Brivodex.AddIn.Core.Framework.Json
{
    public class JsonSerializerOptionsProvider
    {
        public JsonSerializerOptions SnakeCase()
        {
            return new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, WriteIndented = true };
        }

        public JsonSerializerOptions CamelCase()
        {
            return new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };
        }
    }
}
