using System.Collections.Immutable;

namespace ElviLor.Enc.Net;

/// <summary>
/// The simulation engine that the host hands in: its units, recorders and message streams.
/// </summary>
public interface ISimulationEngine
{
    bool IsRunning { get; }
    IEnumerable<ISimulationUnit> SimulationUnits { get; }
    IEnumerable<IRecordingUnit> RecordingUnits { get; }

    /// <summary>
    /// Every message a unit publishes.
    /// </summary>
    IObservable<ISimulatedMessage> Pubs { get; }

    /// <summary>
    /// Every message a unit receives.
    /// </summary>
    IObservable<ISimulatedMessage> Subs { get; }

    /// <summary>
    /// Publishes the sample, or the unit's Output when sample is null, on the given channel.
    /// </summary>
    Task HandleAsync(ChannelType channel, object? sample, int domain, ISimulationUnit unit);
}

public enum ChannelType
{
    Udp,
    Tcp,
}

/// <summary>
/// A domain that a unit sends to or receives from.
/// </summary>
public record TargetDomain(int Domain);

/// <summary>
/// What describes a simulation unit: its name, its message types, domains and channels.
/// </summary>
public interface ISimulationUnitMetadata
{
    string? UnitName { get; }
    Type? InputType { get; }
    Type? OutputType { get; }
    IEnumerable<TargetDomain> TargetDomains { get; }
    ImmutableList<ChannelType> ChannelTypes { get; }
    bool IsConnectedDomain(int domain);
}

public interface ISimulationUnit : ISimulationUnitMetadata
{
    bool IsRunning { get; }

    /// <summary>
    /// While on, a running unit publishes its Output by itself.
    /// </summary>
    bool SimulationOn { get; set; }

    object? Output { get; set; }
    void Start();
    void Stop();
}

public interface ISimulatedMessage
{
    object? Sample { get; }
    ISimulationUnitMetadata? SimulationUnit { get; }
    int Domain { get; }
    DateTimeOffset TimeStamp { get; }
}
