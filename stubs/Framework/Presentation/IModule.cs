// Stand-in for the maker's presentation host framework: the contract of a module that the host loads.
using Microsoft.Extensions.DependencyInjection;

namespace ElviLor.Enc.Presentation;

public interface IModule
{
    /// <summary>
    /// Runs after the container is built.
    /// </summary>
    Task InitializeModule(IServiceProvider provider);

    /// <summary>
    /// Runs before the container is built.
    /// </summary>
    void RegisterTypes(IServiceCollection services);
}

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers a view, view model or context as one shared instance.
    /// </summary>
    public static IServiceCollection RegisterService<T>(this IServiceCollection services) where T : class
        => services.AddSingleton<T>();
}
