/*
 * Keeps each recording unit's path in a JSON file keyed by the unit type's full name; the file is
 * read once in the constructor and rewritten whole on every update.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;

namespace ElviLor.Enc.Net;

/// <summary>
/// Keeps each recording unit's path in a JSON settings file, keyed by the unit's type, so the
/// logging dialog reopens with the saved path.
/// </summary>
public class RecorderSettingContext : IRecorderSettingProvider
{
    private readonly string _filePath;
    private readonly ConcurrentDictionary<string, RecorderSetting> _settings;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    public RecorderSettingContext() : this(Path.Combine(AppContext.BaseDirectory, "recorder-settings.json"))
    {
    }

    public RecorderSettingContext(string filePath)
    {
        _filePath = filePath;
        // A missing file or a file holding JSON null starts an empty map; malformed JSON throws
        // from the constructor.
        _settings = File.Exists(filePath)
            ? JsonSerializer.Deserialize<ConcurrentDictionary<string, RecorderSetting>>(File.ReadAllText(filePath)) ?? new()
            : new();
    }

    /// <summary>
    /// Units whose Type is null all share the empty key, and so share one setting.
    /// </summary>
    private static string Key(IRecordingUnit unit) => unit.Type?.FullName ?? "";

    public RecorderSetting? GetSetting(IRecordingUnit unit) => _settings.GetValueOrDefault(Key(unit));

    public async Task UpdateSettingAsync(IRecordingUnit unit)
    {
        // The in-memory entry is replaced before waiting for the lock, so GetSetting sees it at
        // once; the semaphore only keeps two file writes from overlapping.
        _settings[Key(unit)] = new RecorderSetting { RecordingPath = unit.RecordingPath };
        await _writeLock.WaitAsync();
        try
        {
            await File.WriteAllTextAsync(_filePath, JsonSerializer.Serialize(_settings));
        }
        finally
        {
            _writeLock.Release();
        }
    }
}
