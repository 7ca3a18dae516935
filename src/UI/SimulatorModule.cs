/*
 * Registers the simulator's seven views, six view models and the simulator and recorder-setting
 * contexts with the service collection through RegisterService: views first, then the simulator
 * context and view models, then the recorder-setting context. InitializeModule does no startup
 * work and returns an already completed task, so a caller awaiting it continues at once.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

using ElviLor.Enc.Presentation;

namespace ElviLor.Enc.Net.UI
{
    public class SimulatorModule : IModule
    {
        public Task InitializeModule(IServiceProvider provider)
        {
            return Task.CompletedTask;
        }

        public void RegisterTypes(IServiceCollection services)
        {
            services.RegisterService<SimulatorView>();
            services.RegisterService<LoggingView>();
            services.RegisterService<SimulationDataView>();
            services.RegisterService<MonitoringView>();
            services.RegisterService<SimulatorPubView>();
            services.RegisterService<SimulatorSubView>();
            services.RegisterService<RecorderSettingView>();

            services.RegisterService<SimulatorContext>();
            services.RegisterService<SimulatorPubViewModel>();
            services.RegisterService<SimulatorSubViewModel>();
            services.RegisterService<LoggingViewModel>();
            services.RegisterService<SimulationDataViewModel>();
            services.RegisterService<MonitoringViewModel>();
            services.RegisterService<SimulatorViewModel>();

            services.RegisterService<RecorderSettingContext>();
        }
    }
}
