namespace ElviLor.Enc.Net;

[Flags]
public enum PubSubType
{
    Publisher = 1,
    Subscriber = 2,
}

public enum RecordingState
{
    Start,
    Stop,
    Complete,
    Update,
    Write,
    WriteFailed,
}

public interface IRecordingStatus
{
    Type? Type { get; }
    RecordingState State { get; }
    long CurrentCount { get; }
    DateTimeOffset TimeStamp { get; }
}

/// <summary>
/// Records the messages of one type under RecordingPath, reporting each step on Status.
/// </summary>
public interface IRecordingUnit
{
    Type? Type { get; }
    PubSubType PubSubType { get; }
    string? RecordingPath { get; set; }
    IObservable<IRecordingStatus> Status { get; }

    /// <summary>
    /// Applies the settings, such as a new RecordingPath.
    /// </summary>
    void Update();
}

public class RecorderSetting
{
    public string? RecordingPath { get; set; }
}

public interface IRecorderSettingProvider
{
    RecorderSetting? GetSetting(IRecordingUnit unit);
    Task UpdateSettingAsync(IRecordingUnit unit);
}
