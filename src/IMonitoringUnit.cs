namespace ElviLor.Enc.Net;

/// <summary>
/// Follows every message of the engine: stats per type, a history, and the events its rules raise.
/// </summary>
public interface IMonitoringUnit
{
    /// <summary>
    /// A type's stats each time they change; the same instance for the same type.
    /// </summary>
    IObservable<IMonitoringStats> Stats { get; }
    IObservable<IMonitoringMessage> Messages { get; }
    IObservable<IMonitoringEvent> Events { get; }
    void ClearStats();
}

public interface IMonitoringStats
{
    Type Type { get; }
    double ElapsedMilliseconds { get; }
    long Receipts { get; }
    CrcStats CRC { get; }
    bool Test { get; }
    DateTimeOffset LastMessage { get; }
}

public record CrcStats(long Success, long Error);

public interface IMonitoringMessage
{
    DateTimeOffset TimeOffset { get; }
    ChannelType Channel { get; }
    string Pub { get; }
    string Sub { get; }
    string Type { get; }
}

public interface IMonitoringEvent
{
    DateTimeOffset TimeOffset { get; }
    string Event { get; }
}

public interface IMonitoringSample
{
    ChannelType Channel { get; }
    object? Sample { get; }
}

public interface IMonitoringRule
{
    IValidationResult Validate(IMonitoringSample sample);
}

public interface IValidationResult
{
    bool IsValid { get; }
    string Error { get; }
}

public interface ITypeUtil
{
    int GetSendSW(object sample);
}
