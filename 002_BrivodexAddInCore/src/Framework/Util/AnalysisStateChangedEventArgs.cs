/*
 * Property-change arguments that also carry the ID of the document whose analysis changed, so one
 * handler can tell analyses for different documents apart.
 */
using System.ComponentModel;

namespace Brivodex.AddIn.Core.Framework.Util
{
    public class AnalysisStateChangedEventArgs: PropertyChangedEventArgs
    {
        public AnalysisStateChangedEventArgs(string propertyName, string documentId) : base(propertyName)
        {
            DocumentId = documentId;
        }

        public string DocumentId { get; private set; }
    }
    
}
