/*
 * Runs an action on the given dispatcher and waits for it, or directly on the calling thread when
 * no dispatcher is given. Any exception, including one thrown by the action itself, is swallowed.
 */
using System;
using System.Windows.Threading;

namespace SYDENOR.Bootstrap.UI.Utils
{
    public static class DispatcherExtension
    {
        public static void TryInvoke(this Dispatcher dispatcher, Action action)
        {
            try
            {
                if (dispatcher != null)
                {
                    dispatcher.Invoke(action);
                }
                else
                {
                    action.Invoke();
                }
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
