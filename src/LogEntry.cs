namespace ElviLor.Enc.Net;

/// <summary>
/// One line of a log, shown by LogViewer through Log.
/// </summary>
public class LogEntry
{
    public int Index { get; init; }
    public DateTimeOffset TimeStamp { get; init; }
    public string Message { get; init; } = "";

    public string Log => $"[{Index}] [{TimeStamp.LocalDateTime:yyyy-MM-dd HH:mm:ss.fff}] {Message}";
}
