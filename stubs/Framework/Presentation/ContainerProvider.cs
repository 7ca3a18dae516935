// Stand-in for the maker's presentation host framework (not served by any registry): the static
// container access that the host sets up once its service provider is built.
namespace ElviLor.Enc.Presentation;

/// <summary>
/// Gives the module's code the host's service provider.
/// </summary>
public static class ContainerProvider
{
    /// <summary>
    /// Set by the host once the container is built.
    /// </summary>
    public static IServiceProvider? Provider { get; set; }

    /// <summary>
    /// Returns null for a service that is not registered, or before the host sets the provider.
    /// </summary>
    public static T? Resolve<T>() where T : class => Provider?.GetService(typeof(T)) as T;
}
