// Stand-in for the maker's presentation host framework: its dialog service, which opens a window
// holding the view that a view model's [Navigatable] names.
using System.Reflection;
using System.Windows;

namespace ElviLor.Enc.Presentation;

public class PopupOption
{
    public double Width { get; set; }
    public double Height { get; set; }
    public string? Title { get; set; }

    /// <summary>
    /// When true the view is taken from the container, else it is created here.
    /// </summary>
    public bool IsDependencyInjection { get; set; }
}

public interface IDialogService
{
    DialogBuilder CreateDialog(object viewModel, PopupOption option);
}

public class DialogService : IDialogService
{
    public DialogBuilder CreateDialog(object viewModel, PopupOption option) => new(viewModel, option);
}

public class DialogBuilder(object viewModel, PopupOption option)
{
    private bool _resizable;
    private bool _titleBar;

    public DialogBuilder EnableResize()
    {
        _resizable = true;
        return this;
    }

    public DialogBuilder TitleBar()
    {
        _titleBar = true;
        return this;
    }

    /// <summary>
    /// Opens a window with the view named by the view model's [Navigatable], its DataContext the
    /// view model.
    /// </summary>
    public Window Show()
    {
        var vmType = viewModel.GetType();
        var viewName = vmType.GetCustomAttribute<NavigatableAttribute>()?.ViewName
            ?? throw new InvalidOperationException($"{vmType.Name} names no view.");
        var viewType = vmType.Assembly.GetTypes().First(t => t.Name == viewName);
        var view = (option.IsDependencyInjection ? ContainerProvider.Provider?.GetService(viewType) : null)
            ?? Activator.CreateInstance(viewType);
        var window = new Window
        {
            Width = option.Width,
            Height = option.Height,
            Title = option.Title ?? "",
            Content = view,
            DataContext = viewModel,
            ResizeMode = _resizable ? ResizeMode.CanResize : ResizeMode.NoResize,
            WindowStyle = _titleBar ? WindowStyle.SingleBorderWindow : WindowStyle.None,
            Owner = Application.Current?.MainWindow,
        };
        window.Closed += (_, _) => (viewModel as IDisposable)?.Dispose();
        window.Show();
        return window;
    }
}
