/*
 * Declares an update contract: an async check, queue and async apply steps that report success,
 * and UpdateInfo set only by subclasses.
 */
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Models;

namespace Brivodex.AddIn.Core.Services.Updater
{
    public abstract class Updater
    {
        public abstract UpdateInfo UpdateInfo { get; protected set; }

        public abstract Task CheckForUpdate();

        public abstract bool QueueUpdate();

        public abstract Task<bool> ApplyUpdate();
    }
}
