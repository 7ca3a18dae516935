/*
 * Starts the simulator host around one SimulationEngine that records under a Records folder beside
 * the executable. It registers the host's services, lets SimulatorModule add its own, and sets
 * ContainerProvider.Provider to the built provider before awaiting the module's initialization. It
 * then gives each recording unit its saved path, merges the simulator's resources, starts the
 * engine and shows a window whose view and view model come from the container. Closing that window
 * stops the engine.
 */
using System.IO;
using System.Windows;
using ElviLor.Enc.Net.Engine;
using ElviLor.Enc.Net.UI;
using ElviLor.Enc.Presentation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ElviLor.Enc.Net.Example;

/// <summary>
/// Does the host's part: registers its services, loads the module and shows the simulator.
/// </summary>
public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var engine = new SimulationEngine(Path.Combine(AppContext.BaseDirectory, "Records"));
        var services = new ServiceCollection();
        services.AddSingleton<IDispatcherService, DispatcherService>();
        services.AddSingleton<IDialogService, DialogService>();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection().Build());
        services.AddSingleton<ISimulationEngine>(engine);
        services.AddSingleton<IMonitoringUnit>(new MonitoringUnit(engine, new AbsoluteErrorValidator()));
        // Forwards to the RecorderSettingContext registration, so both types resolve to the same
        // instance; GetRequiredService throws if RecorderSettingContext has no registration when
        // this is resolved.
        services.AddSingleton<IRecorderSettingProvider>(provider => provider.GetRequiredService<RecorderSettingContext>());
        services.AddSingleton<ITypeUtil, TypeUtil>();

        var module = new SimulatorModule();
        module.RegisterTypes(services);
        var container = services.BuildServiceProvider();
        // ContainerProvider.Provider is set before InitializeModule, so it is already in place
        // while the module initializes.
        ContainerProvider.Provider = container;
        await module.InitializeModule(container);

        var settings = container.GetRequiredService<IRecorderSettingProvider>();
        foreach (var unit in engine.RecordingUnits)
        {
            // A unit with no saved setting, or a saved null path, keeps the path the engine gave
            // it; Update then applies the new path.
            if (settings.GetSetting(unit)?.RecordingPath is { } path)
            {
                unit.RecordingPath = path;
                unit.Update();
            }
        }

        Resources.MergedDictionaries.Add(new ResourceDictionary
        {
            Source = new Uri("pack://application:,,,/ElviLor.Enc.Net.Simulator;component/SimulatorResources.xaml"),
        });
        // The engine starts only after the saved paths are applied, so the recorders write under
        // them from the first message.
        engine.Start();

        MainWindow = new Window
        {
            Title = "Simulator",
            Width = 1400,
            Height = 900,
            Content = container.GetRequiredService<SimulatorView>(),
            DataContext = container.GetRequiredService<SimulatorViewModel>(),
        };
        MainWindow.Closed += (_, _) => engine.Stop();
        MainWindow.Show();
    }
}
