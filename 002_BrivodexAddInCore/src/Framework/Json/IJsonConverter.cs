/*
 * Each conversion comes twice: one returns OneOf with JsonConversionFailed, the other, suffixed
 * Unsafe, the bare value.
 */
using OneOf;

namespace Brivodex.AddIn.Core.Framework.Json
{
    public interface IJsonConverter
    {
        OneOf<T, JsonConversionFailed> Deserialize<T>(string json);
        T DeserializeUnsafe<T>(string json);
        OneOf<string, JsonConversionFailed> Serialize<T>(T data);
        string SerializeUnsafe<T>(T data);
    }
}
