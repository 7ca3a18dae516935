// Stand-in for the simulation engine that the host hands in: it carries each published sample to
// the running units whose input type it is, records it, and lets units with simulation on publish
// their output on a timer.
using System.Reactive.Subjects;

namespace ElviLor.Enc.Net.Engine;

public class SimulationEngine : ISimulationEngine
{
    private readonly Subject<ISimulatedMessage> _pubs = new();
    private readonly Subject<ISimulatedMessage> _subs = new();
    private readonly SimulationUnit[] _units;
    private readonly RecordingUnit[] _recorders;
    private Timer? _timer;

    /// <summary>
    /// The units over the sample messages, and one recorder per message type, recording under
    /// recordingPath.
    /// </summary>
    public SimulationEngine(string recordingPath)
    {
        _units =
        [
            new("Tracker", typeof(ControlCommand), typeof(TrackReport), [0, 1], true),
            new("Navigator", null, typeof(NavigationStatus), [0], true),
            new("Console", typeof(TrackReport), typeof(ControlCommand), [0, 2], false),
            new(null, typeof(NavigationStatus), typeof(TrackReport), [0], false),
        ];
        _recorders = _units.Select(unit => unit.OutputType).Concat(_units.Select(unit => unit.InputType))
            .OfType<Type>().Distinct()
            .Select(type => new RecordingUnit(type,
                (_units.Any(unit => unit.OutputType == type) ? PubSubType.Publisher : 0) |
                (_units.Any(unit => unit.InputType == type) ? PubSubType.Subscriber : 0),
                recordingPath))
            .ToArray();
    }

    public bool IsRunning { get; private set; }
    public IEnumerable<ISimulationUnit> SimulationUnits => _units;
    public IEnumerable<IRecordingUnit> RecordingUnits => _recorders;
    public IObservable<ISimulatedMessage> Pubs => _pubs;
    public IObservable<ISimulatedMessage> Subs => _subs;

    /// <summary>
    /// Starts every unit and recorder, and the timer that publishes the simulated outputs each
    /// second.
    /// </summary>
    public void Start()
    {
        foreach (var unit in _units) unit.Start();
        foreach (var recorder in _recorders) recorder.Report(RecordingState.Start);
        IsRunning = true;
        _timer = new Timer(_ => PublishSimulatedOutputs(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    public void Stop()
    {
        _timer?.Dispose();
        IsRunning = false;
        foreach (var unit in _units) unit.Stop();
        foreach (var recorder in _recorders) recorder.Report(RecordingState.Stop);
    }

    private void PublishSimulatedOutputs()
    {
        foreach (var unit in _units.Where(unit => unit.IsRunning && unit.SimulationOn && unit.Output != null))
        {
            _ = HandleAsync(unit.ChannelTypes[^1], null, unit.TargetDomains.First().Domain, unit);
        }
    }

    public Task HandleAsync(ChannelType channel, object? sample, int domain, ISimulationUnit unit)
    {
        sample ??= unit.Output;
        if (sample == null) return Task.CompletedTask;

        var now = DateTimeOffset.Now;
        var sender = unit.UnitName ?? unit.OutputType?.Name ?? "-";
        Deliver(_pubs, new SimulatedMessage(sample, unit, domain, now, channel, sender), PubSubType.Publisher);
        foreach (var receiver in _units.Where(receiver => receiver.IsRunning && receiver.InputType == sample.GetType()))
        {
            Deliver(_subs, new SimulatedMessage(sample, receiver, domain, now, channel, sender), PubSubType.Subscriber);
        }
        return Task.CompletedTask;
    }

    private void Deliver(Subject<ISimulatedMessage> stream, SimulatedMessage message, PubSubType kind)
    {
        lock (stream) stream.OnNext(message);
        foreach (var recorder in _recorders.Where(r => r.Type == message.Sample!.GetType() && r.PubSubType.HasFlag(kind)))
        {
            recorder.Write(message);
        }
    }
}
