/*
 * Runs login and logout notifications for asynchronous subscribers. Each handler is awaited in
 * turn, so handlers run one after another, and nothing happens when there are no subscribers.
 */
using System.Threading.Tasks;

namespace Brivodex.AddIn.Core
{
    public class AuthenticationEvent
    {
        public event AuthenticationEventHandler LoginEventHandler;
        public event AuthenticationEventHandler LogoutEventHandler;

        public async Task OnLogin()
        {
            await InvokeEvent(LoginEventHandler);
        }

        public async Task OnLogout()
        {
            await InvokeEvent(LogoutEventHandler);
        }

        private async Task InvokeEvent(AuthenticationEventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                // The code walks the invocation list because awaiting the multicast delegate
                // directly would await only the last handler's task. An exception from one handler
                // stops the handlers after it.
                foreach (AuthenticationEventHandler handler in eventHandler.GetInvocationList())
                {
                    await handler();
                }
            }
        }
    }
}
