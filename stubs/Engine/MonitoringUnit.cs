// Stand-in for the monitoring unit that the host hands in: it follows every message the engine's
// units receive, keeps stats per type and a history, and raises an event for each failing rule.
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ElviLor.Enc.Net.Engine;

/// <summary>
/// CRC counts the messages that passed (Success) and failed (Error) the rules; Test tells whether
/// the unit that received the last one runs with simulation on.
/// </summary>
public partial class MonitoringStats(Type type) : ObservableObject, IMonitoringStats
{
    public Type Type { get; } = type;
    [ObservableProperty] private double _elapsedMilliseconds;
    [ObservableProperty] private long _receipts;
    [ObservableProperty] private CrcStats _cRC = new(0, 0);
    [ObservableProperty] private bool _test;
    [ObservableProperty] private DateTimeOffset _lastMessage;
}

public record MonitoringMessage(DateTimeOffset TimeOffset, ChannelType Channel, string Pub, string Sub, string Type) : IMonitoringMessage;

public record MonitoringEvent(DateTimeOffset TimeOffset, string Event) : IMonitoringEvent;

public record MonitoringSample(ChannelType Channel, object? Sample) : IMonitoringSample;

public class MonitoringUnit : IMonitoringUnit
{
    private readonly ConcurrentDictionary<Type, MonitoringStats> _stats = new();
    private readonly Subject<IMonitoringStats> _statsChanged = new();
    private readonly Subject<IMonitoringMessage> _messages = new();
    private readonly Subject<IMonitoringEvent> _events = new();
    private readonly IMonitoringRule[] _rules;

    public MonitoringUnit(ISimulationEngine engine, params IMonitoringRule[] rules)
    {
        _rules = rules;
        engine.Subs.OfType<SimulatedMessage>().Synchronize().Subscribe(Follow);
    }

    public IObservable<IMonitoringStats> Stats => _statsChanged;
    public IObservable<IMonitoringMessage> Messages => _messages;
    public IObservable<IMonitoringEvent> Events => _events;

    public void ClearStats() => _stats.Clear();

    private void Follow(SimulatedMessage message)
    {
        var type = message.Sample!.GetType();
        var failures = _rules.Select(rule => rule.Validate(new MonitoringSample(message.Channel, message.Sample)))
            .Where(result => !result.IsValid).ToArray();

        var stats = _stats.GetOrAdd(type, t => new MonitoringStats(t));
        if (stats.Receipts > 0) stats.ElapsedMilliseconds = (message.TimeStamp - stats.LastMessage).TotalMilliseconds;
        stats.Receipts++;
        stats.LastMessage = message.TimeStamp;
        stats.CRC = failures.Length == 0 ? stats.CRC with { Success = stats.CRC.Success + 1 } : stats.CRC with { Error = stats.CRC.Error + 1 };
        stats.Test = message.SimulationUnit is ISimulationUnit unit && unit.SimulationOn;
        _statsChanged.OnNext(stats);

        _messages.OnNext(new MonitoringMessage(message.TimeStamp, message.Channel, message.Sender,
            message.SimulationUnit?.UnitName ?? "-", type.Name));
        foreach (var failure in failures) _events.OnNext(new MonitoringEvent(message.TimeStamp, failure.Error));
    }
}
