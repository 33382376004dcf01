/*
 * Property-change arguments that also carry the id of the affected document, so one handler can
 * serve several documents.
 */
using System.ComponentModel;

namespace Brivodex.AddIn.Core.Util
{
    public class AnalysisStateChangedEventArgs : PropertyChangedEventArgs
    {
        public AnalysisStateChangedEventArgs(string propertyName, string documentId) : base(propertyName)
        {
            DocumentId = documentId;
        }

        public string DocumentId { get; private set; }
    }
}
