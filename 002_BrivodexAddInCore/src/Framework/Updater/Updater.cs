/*
 * Abstract contract for update handling: checking for an update, queuing it, applying it, and
 * exposing UpdateInfo, which only subclasses can set.
 */
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Model;

namespace Brivodex.AddIn.Core.Framework.Updater
{
    public abstract class Updater
    {
        public abstract Task CheckForUpdate();
        public abstract bool QueueUpdate();
        public abstract Task<bool> ApplyUpdate();
        public abstract UpdateInfo UpdateInfo { get; protected set; }
    }
}
