/*
 * Composes the simulator page by holding the shared SimulatorContext and creating the subscriber
 * and publisher view models from it. Two commands open resizable 1200 by 800 dialogs with a title
 * bar, and each does nothing when no dialog service is registered.
 */
using System.Linq.Expressions;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ElviLor.Enc.Presentation;
using Microsoft.Extensions.DependencyInjection;

namespace ElviLor.Enc.Net;

[Navigatable("SimulatorView")]
public partial class SimulatorViewModel : ObservableObject
{
    [ObservableProperty]
    private SimulatorContext context;

    [ObservableProperty]
    private SimulatorSubViewModel subViewModel;

    [ObservableProperty]
    private SimulatorPubViewModel pubViewModel;
    
    [ObservableProperty]
    private LoggingViewModel loggingViewModel;
    public SimulatorViewModel(SimulatorContext context)
    {
        // Sets the backing field directly, so no change notification is raised here; the sub view
        // models are built afterwards so they receive the context.
        this.context = context;
        SubViewModel = new SimulatorSubViewModel(Context);
        PubViewModel = new SimulatorPubViewModel(Context);
    }
    
    [RelayCommand]
    private void ShowLoggingView()
    {
        var dialogService = ContainerProvider.Resolve<IDialogService>();
        if (dialogService != null)
        {
            // Each open builds a new logging view model over an array of the engine's recording
            // units as they are at that moment.
            var loggingDialog = new LoggingViewModel(Context.Engine.RecordingUnits.ToArray());

            _ = dialogService.CreateDialog(loggingDialog, new PopupOption()
            {
                Width = 1200,
                Height = 800,
                Title = "Simulation Logging",
                IsDependencyInjection = false,
            })
            .EnableResize()
            .TitleBar()
                .Show();
        }


    }
    
    [RelayCommand]
    private void ShowMonitoringView()
    {
        var dialogService = ContainerProvider.Resolve<IDialogService>();
        if (dialogService != null)
        {
            // With no monitoring unit registered, no dialog is opened.
            var monitoringUnit = ContainerProvider.Resolve<IMonitoringUnit>();
            if (monitoringUnit == null)
            {
                return;
            }

            var monitoringDialog = new MonitoringViewModel(monitoringUnit);

            _ = dialogService.CreateDialog(monitoringDialog, new PopupOption()
            {
                Width = 1200,
                Height = 800,
                Title = "Simulation Monitoring",
                IsDependencyInjection = false,
            })
            .EnableResize()
            .TitleBar()
                .Show();
        }


    }
}
