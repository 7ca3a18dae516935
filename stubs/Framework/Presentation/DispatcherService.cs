// Stand-in for the maker's presentation host framework: the host's service over the WPF dispatcher.
using System.Windows;
using System.Windows.Threading;

namespace ElviLor.Enc.Presentation;

public interface IDispatcherService
{
    bool CheckAccess();
    void Invoke(Action action);
    Task InvokeAsync(Action action);
}

/// <summary>
/// Runs work on the dispatcher of the thread that created it (the host creates it on the UI thread).
/// </summary>
public class DispatcherService : IDispatcherService
{
    private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

    public bool CheckAccess() => _dispatcher.CheckAccess();

    public void Invoke(Action action) => _dispatcher.Invoke(action);

    public Task InvokeAsync(Action action) => _dispatcher.InvokeAsync(action).Task;
}
