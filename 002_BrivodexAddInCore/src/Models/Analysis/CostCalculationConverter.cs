/*
 * Json.NET converter that picks the concrete cost-calculation DTO from the JSON status field. It
 * loads the whole object, lowercases the status and deserializes the same JObject into the
 * subclass that matches one of the two recognised values. Any other status throws
 * ArgumentException. Writing is turned off.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class CostCalculationConverter : JsonConverter
    {
        /// <summary>
        /// Matches only the exact CostCalculationDto type, not its subclasses.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(CostCalculationDto);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var costCalculationJson = JObject.Load(reader);

            // Comparison goes through ToLower, so "Success" and "SUCCESS" both select
            // SuccessfulCostCalculationDto.
            var dto = costCalculationJson["status"].Value<string>().ToLower() switch
            {
                "success" => costCalculationJson.ToObject<SuccessfulCostCalculationDto>(serializer),
                "obfuscated" => costCalculationJson.ToObject<ObfuscatedCostCalculationDto>(serializer),
                _ => throw new ArgumentException($"Cannot deserialize the status value {costCalculationJson["status"].Value<string>()} to a CostCalculation instance")
            };

            return dto;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        /// <summary>
        /// With CanWrite false the serializer writes this type by default means, so it does not
        /// call WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}
