using System.Diagnostics;
using System.Threading.Channels;

namespace ElviLor.Enc.Net.Utilities.Queue;

public interface IAsyncBufferedQueue<T> : IDisposable
{
    void AddHandler(ActionHandler<T> handler);

    /// <summary>
    /// Buffers the item; the handlers take it later, in order, off the caller's thread.
    /// </summary>
    void Enqueue(T item);
}

/// <summary>
/// A named step that handles each queued item.
/// </summary>
public class ActionHandler<T>(string name, Func<T, Task> action)
{
    public string Name { get; } = name;

    public Task HandleAsync(T item) => action(item);
}

/// <summary>
/// Items are handled one at a time on a worker, each by every handler in the order they were added.
/// </summary>
public class AsyncBufferedQueue<T> : IAsyncBufferedQueue<T>
{
    private readonly Channel<T> _channel = Channel.CreateUnbounded<T>(new UnboundedChannelOptions { SingleReader = true });
    private readonly List<ActionHandler<T>> _handlers = [];

    public AsyncBufferedQueue()
    {
        _ = Task.Run(RunAsync);
    }

    public void AddHandler(ActionHandler<T> handler)
    {
        lock (_handlers) _handlers.Add(handler);
    }

    public void Enqueue(T item) => _channel.Writer.TryWrite(item);

    private async Task RunAsync()
    {
        await foreach (var item in _channel.Reader.ReadAllAsync())
        {
            ActionHandler<T>[] handlers;
            lock (_handlers) handlers = [.. _handlers];
            foreach (var handler in handlers)
            {
                try
                {
                    await handler.HandleAsync(item);
                }
                catch (Exception ex)
                {
                    // One failing item must not stop the queue for the items after it.
                    Trace.WriteLine($"{handler.Name}: {ex.Message}");
                }
            }
        }
    }

    /// <summary>
    /// Stops taking items; those already queued are still handled.
    /// </summary>
    public void Dispose()
    {
        _channel.Writer.TryComplete();
        GC.SuppressFinalize(this);
    }
}
