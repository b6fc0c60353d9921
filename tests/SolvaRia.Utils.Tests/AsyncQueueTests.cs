/*
 * Tests AsyncQueue<int> through RecordingQueue, which passes each item to a delegate supplied by
 * the test and gives 50 and a concurrency limit to the base class. The tests check that items are
 * handled in order and one at a time at the default limit of 1. They also check that enqueuing 60
 * items while the handler is blocked returns promptly, that no more than the limit run at once,
 * that a throwing handler does not stop later items, and that nothing is handled after Dispose.
 */
using SolvaRia.Utils.Utils;

namespace SolvaRia.Utils.Tests;

public class AsyncQueueTests
{
    private sealed class RecordingQueue(Func<int, Task> handle, int concurrencyLimit = 1) : AsyncQueue<int>(50, concurrencyLimit)
    {
        protected override Task HandleQueuedObjectAsync(int queuedObject) => handle(queuedObject);
    }

    [Fact]
    public async Task HandlesItemsInOrderOneAtATime()
    {
        var handled = new List<int>();
        var running = 0;
        var overlapped = false;
        var done = new TaskCompletionSource();
        using var queue = new RecordingQueue(async item =>
        {
            // overlapped turns true if a second handler starts before the first ends. A delay of
            // item % 3 milliseconds (0, 1 or 2) varies the timing between items.
            overlapped |= Interlocked.Increment(ref running) > 1;
            await Task.Delay(item % 3);
            handled.Add(item);
            Interlocked.Decrement(ref running);
            if (item == 99) done.SetResult();
        });

        for (var i = 0; i < 100; i++) queue.Enqueue(i);

        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(Enumerable.Range(0, 100), handled);
        Assert.False(overlapped);
    }

    [Fact]
    public async Task EnqueueOnAFullQueueReturnsAtOnceAndKeepsTheOrder()
    {
        var gate = new TaskCompletionSource();
        var handled = new List<int>();
        var done = new TaskCompletionSource();
        using var queue = new RecordingQueue(async item =>
        {
            await gate.Task;
            handled.Add(item);
            if (item == 59) done.SetResult();
        });

        // Enqueue runs on a pool thread, so an Enqueue that blocked would show up as the
        // five-second delay winning WhenAny rather than as a hung test.
        var enqueued = Task.Run(() => { for (var i = 0; i < 60; i++) queue.Enqueue(i); });
        Assert.Same(enqueued, await Task.WhenAny(enqueued, Task.Delay(TimeSpan.FromSeconds(5))));
        // The gate opens only after all 60 items are enqueued, and their order must still be 0 to
        // 59.
        gate.SetResult();

        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(Enumerable.Range(0, 60), handled);
    }

    [Fact]
    public async Task HandlesUpToTheConcurrencyLimitAtOnce()
    {
        var running = 0;
        var most = 0;
        var started = 0;
        var threeRunning = new TaskCompletionSource();
        // One signal per item; the wait below runs on a pool thread because Wait blocks.
        var done = new CountdownEvent(9);
        using var queue = new RecordingQueue(async _ =>
        {
            var now = Interlocked.Increment(ref running);
            lock (done) most = Math.Max(most, now);
            // The first three wait for each other: they only get on when they run at the same time.
            if (Interlocked.Increment(ref started) == 3) threeRunning.SetResult();
            await threeRunning.Task;
            await Task.Delay(10);
            Interlocked.Decrement(ref running);
            done.Signal();
        }, concurrencyLimit: 3);

        for (var i = 0; i < 9; i++) queue.Enqueue(i);

        Assert.True(await Task.Run(() => done.Wait(TimeSpan.FromSeconds(10))));
        // most must be exactly 3. A lower limit would leave the first three waiting until the
        // ten-second wait fails, and a higher count would exceed the limit.
        Assert.Equal(3, most);
    }

    [Fact]
    public async Task AFailingItemDoesNotStopTheQueue()
    {
        var done = new TaskCompletionSource<int>();
        // Item 1 throws from the delegate itself rather than returning a faulted task, and item 2
        // must still be handled.
        using var queue = new RecordingQueue(item => item == 1 ? throw new InvalidOperationException() : Task.Run(() => done.TrySetResult(item)));

        queue.Enqueue(1);
        queue.Enqueue(2);

        Assert.Equal(2, await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task HandlesNothingAfterDispose()
    {
        var handled = new List<int>();
        var gate = new TaskCompletionSource();
        var first = new TaskCompletionSource();
        var queue = new RecordingQueue(async item =>
        {
            handled.Add(item);
            first.TrySetResult();
            await gate.Task;
        });

        queue.Enqueue(1);
        queue.Enqueue(2);
        await first.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // Dispose runs while item 1 is still blocked on the gate, with item 2 queued before it and
        // item 3 after. Neither may be handled once the gate opens, and the 200 ms delay gives
        // them time to show up if they were.
        queue.Dispose();
        queue.Enqueue(3);
        gate.SetResult();
        await Task.Delay(200);

        Assert.Equal([1], handled);
    }
}
