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
    /// <summary>
    /// Both child view models share this one simulator context.
    /// </summary>
    public SimulatorViewModel(SimulatorContext context)
    {
        this.context = context;
        SubViewModel = new SimulatorSubViewModel(Context);
        PubViewModel = new SimulatorPubViewModel(Context);
    }
    
    [RelayCommand]
    private void ShowLoggingView()
    {
        var s = ContainerProvider.Resolve<IDialogService>();
        if (s != null)
        {
            // The recording units are copied into an array when the dialog opens, so units added
            // later are not shown in it.
            var logvm = new LoggingViewModel(Context.Engine.RecordingUnits.ToArray());

            _ = s.CreateDialog(logvm, new PopupOption()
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
        var s = ContainerProvider.Resolve<IDialogService>();
        if (s != null)
        {
            // Without a registered monitoring unit the command does nothing and no dialog opens.
            var mntrUnit = ContainerProvider.Resolve<IMonitoringUnit>();
            if (mntrUnit == null)
            {
                return;
            }

            var mtrvm = new MonitoringViewModel(mntrUnit);

            _ = s.CreateDialog(mtrvm, new PopupOption()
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
