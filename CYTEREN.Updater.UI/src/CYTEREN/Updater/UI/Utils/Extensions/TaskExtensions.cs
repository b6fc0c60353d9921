/*
 * Races a task against a delay of the given length. If the delay finishes first, a
 * TimeoutException is thrown. Otherwise the delay is cancelled and the task's result is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYTEREN.Updater.UI.Utils.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            using var tokenSource = new CancellationTokenSource();

            var completedTask = await Task.WhenAny(task, Task.Delay(timeout, tokenSource.Token));

            if (completedTask != task)
            {
                throw new TimeoutException("The operation has timed out.");
            }

            await tokenSource.CancelAsync();
            // The task has already finished here, so awaiting it returns its result or rethrows
            // its exception.
            return await task;
        }
    }
}
