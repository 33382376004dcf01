/*
 * Keeps one context per document key, created on first request through the supplied factory and
 * reused afterwards. ActiveContext keys by the active document's title, so callers passing ids to
 * GetContext or RemoveContext must use the same title form.
 */
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;

namespace SolidWorksAddIn.Controller
{
    public class ContextManager : IContextManager
    {
        private Dictionary<string, IContext> _contexts;
        /// <summary>
        /// A Func&lt;Context&gt; is accepted and stored as Func&lt;IContext&gt; through delegate
        /// covariance.
        /// </summary>
        private Func<IContext> _createContext;
        private ISldWorks _sldWorks;

        public ContextManager(Func<Context> createContext, ISldWorks sldWorks)
        {
            _createContext = createContext;
            _sldWorks = sldWorks;
            _contexts = new Dictionary<string, IContext>();
        }

        public IContext GetContext(string docId)
        {
            if (!_contexts.ContainsKey(docId))
            {
                _contexts[docId] = _createContext();
            }

            return _contexts[docId];
        }

        public IContext? ActiveContext()
        {
            // With no active document the cast yields null and no context is created; documents
            // sharing a title share one context.
            var activeDoc = (ModelDoc2)_sldWorks.ActiveDoc;
            return activeDoc is null ? null : GetContext(activeDoc.GetTitle());
        }

        public void RemoveContext(string docId)
        {
            _contexts.Remove(docId);
        }

        public void ClearContexts()
        {
            _contexts.Clear();
        }
    }
}
