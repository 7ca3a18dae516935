/*
 * Checks that AsyncBufferedQueue runs its handlers in the order they were added for each item, and
 * finishes one item before it starts the next. It also checks that the queue keeps going after a
 * handler throws and that handlers run off the enqueuing thread.
 */
using System.Collections.Concurrent;
using ElviLor.Enc.Net.Utilities.Queue;

namespace ElviLor.Enc.Net.Tests;

public class AsyncBufferedQueueTests
{
    [Fact]
    public async Task HandlersTakeEachItemInOrderOffTheCallersThread()
    {
        var seen = new ConcurrentQueue<string>();
        var threads = new ConcurrentBag<int>();
        var done = new TaskCompletionSource();
        using var queue = new AsyncBufferedQueue<int>();
        queue.AddHandler(new ActionHandler<int>("first", async item =>
        {
            threads.Add(Environment.CurrentManagedThreadId);
            // The 50 ms delay on item 1 would let item 2's work overtake it if items were not
            // handled one at a time.
            await Task.Delay(item == 1 ? 50 : 0);
            seen.Enqueue($"first {item}");
        }));
        // Throws on item 1 only; the expected sequence shows that the later handler still receives
        // item 1.
        queue.AddHandler(new ActionHandler<int>("failing", item => item == 1 ? throw new InvalidOperationException() : Task.CompletedTask));
        queue.AddHandler(new ActionHandler<int>("second", item =>
        {
            seen.Enqueue($"second {item}");
            if (item == 2) done.SetResult();
            return Task.CompletedTask;
        }));

        queue.Enqueue(1);
        queue.Enqueue(2);
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(["first 1", "second 1", "first 2", "second 2"], seen);
        Assert.DoesNotContain(Environment.CurrentManagedThreadId, threads);
    }
}
