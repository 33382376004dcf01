/*
 * Failure case of the OneOf results in JsonConverter, carrying the collected error messages.
 */
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Framework.Json
{
    public class JsonConversionFailed
    {
        public JsonConversionFailed(List<string> conversionErrors)
        {
            ConversionErrors = conversionErrors;
        }

        public List<string> ConversionErrors { get; }
    }
}
