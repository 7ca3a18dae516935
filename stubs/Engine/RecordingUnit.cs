// Stand-in for the simulation engine that the host hands in: a recording unit that appends each
// message of its type to a file under RecordingPath.
using System.IO;
using System.Reactive.Subjects;
using System.Text.Json;

namespace ElviLor.Enc.Net.Engine;

public record RecordingStatus(Type? Type, RecordingState State, long CurrentCount, DateTimeOffset TimeStamp) : IRecordingStatus;

public class RecordingUnit(Type type, PubSubType pubSubType, string? recordingPath) : IRecordingUnit
{
    private readonly Subject<IRecordingStatus> _status = new();
    private readonly object _lock = new();
    private long _count;

    public Type? Type { get; } = type;
    public PubSubType PubSubType { get; } = pubSubType;
    public string? RecordingPath { get; set; } = recordingPath;
    public IObservable<IRecordingStatus> Status => _status;

    public void Update() => Report(RecordingState.Update);

    internal void Report(RecordingState state) => _status.OnNext(new RecordingStatus(Type, state, _count, DateTimeOffset.Now));

    /// <summary>
    /// Appends the sample as one JSON line to "{type name}.jsonl" under RecordingPath.
    /// </summary>
    internal void Write(ISimulatedMessage message)
    {
        lock (_lock)
        {
            try
            {
                var directory = RecordingPath ?? throw new InvalidOperationException("No recording path is set.");
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, $"{Type!.Name}.jsonl"),
                    $"{message.TimeStamp:O}\t{JsonSerializer.Serialize(message.Sample)}{Environment.NewLine}");
                _count++;
                Report(RecordingState.Write);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                Report(RecordingState.WriteFailed);
            }
        }
    }
}
