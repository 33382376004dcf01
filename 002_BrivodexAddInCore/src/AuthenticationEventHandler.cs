/*
 * Delegate for authentication events; each handler returns a Task to await.
 */
using System.Threading.Tasks;

namespace Brivodex.AddIn.Core
{
    public delegate Task AuthenticationEventHandler();
}
