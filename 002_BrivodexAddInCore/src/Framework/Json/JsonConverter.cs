/*
 * Serializes and deserializes with one shared JsonSerializerOptions instance in two styles. The
 * OneOf methods catch JsonException, report it to the error tracker and return a
 * JsonConversionFailed holding the exception text. The Unsafe methods let every exception reach
 * the caller.
 */
using System.Collections.Generic;
using System.Text.Json;
using OneOf;
using Brivodex.AddIn.Core.Framework.ErrorTracking;

namespace Brivodex.AddIn.Core.Framework.Json
{
    public class JsonConverter: IJsonConverter
    {
        private readonly JsonSerializerOptions _options;
        private readonly IErrorTracker _errorTracker;

        public JsonConverter(JsonSerializerOptions options, IErrorTracker errorTracker)
        {
            _options = options;
            _errorTracker = errorTracker;
        }

        public OneOf<T, JsonConversionFailed> Deserialize<T>(string json)
        {
            try
            {
                // A JSON literal null deserializes to default(T) without throwing, so the success
                // case can still hold null.
                return JsonSerializer.Deserialize<T>(json, _options);
            }
            catch (JsonException e)
            {
                // The failure is tracked before the result is built, so every caught conversion
                // error is reported even if the caller ignores the result.
                _errorTracker.Track(e);
                return new JsonConversionFailed(new List<string>{e.ToString()});
            }
        }

        public T DeserializeUnsafe<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _options);
        }

        public OneOf<string, JsonConversionFailed> Serialize<T>(T data)
        {
            try
            {
                // Only JsonException is caught here; any other exception type the serializer
                // throws still reaches the caller.
                return JsonSerializer.Serialize(data, _options);
            }
            catch (JsonException e)
            {
                _errorTracker.Track(e);
                return new JsonConversionFailed(new List<string> { e.ToString() });
            }
        }
        
        public string SerializeUnsafe<T>(T data)
        {
            return JsonSerializer.Serialize(data, _options);
        }
    }
}
