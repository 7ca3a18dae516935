// Stand-in for the simulation engine that the host hands in: a simulation unit that sends its
// Output and takes messages of its input type.
using System.Collections.Immutable;

namespace ElviLor.Enc.Net.Engine;

public class SimulationUnit : ISimulationUnit
{
    public SimulationUnit(string? unitName, Type? inputType, Type? outputType, int[] domains, bool simulationOn)
    {
        UnitName = unitName;
        InputType = inputType;
        OutputType = outputType;
        TargetDomains = domains.Select(domain => new TargetDomain(domain)).ToArray();
        SimulationOn = simulationOn;
        Output = outputType != null ? Activator.CreateInstance(outputType) : null;
    }

    public string? UnitName { get; }
    public Type? InputType { get; }
    public Type? OutputType { get; }
    public IEnumerable<TargetDomain> TargetDomains { get; }
    public ImmutableList<ChannelType> ChannelTypes { get; } = [ChannelType.Tcp, ChannelType.Udp];
    public bool IsRunning { get; private set; }
    public bool SimulationOn { get; set; }
    public object? Output { get; set; }

    public bool IsConnectedDomain(int domain) => TargetDomains.Any(target => target.Domain == domain);

    public void Start() => IsRunning = true;

    public void Stop() => IsRunning = false;
}

/// <summary>
/// A message as published, or as received by SimulationUnit, with who sent it.
/// </summary>
public record SimulatedMessage(object? Sample, ISimulationUnitMetadata? SimulationUnit, int Domain,
    DateTimeOffset TimeStamp, ChannelType Channel, string Sender) : ISimulatedMessage;
