/*
 * Gets, removes and clears document contexts by id; the active context may be null.
 */
namespace SolidWorksAddIn.Controller
{
    public interface IContextManager
    {
        IContext GetContext(string docId);
        IContext? ActiveContext();
        void RemoveContext(string docId);
        void ClearContexts();
    }
}
