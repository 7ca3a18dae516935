using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ElviLor.Enc.Net;

/// <summary>
/// A recorder as the logging screen shows it; the path is raised again when the unit applies a
/// new setting.
/// </summary>
public class RecorderContext : ObservableObject, IDisposable
{
    private readonly IDisposable _subscription;

    public IRecordingUnit RecordingUnit { get; }

    public string? RecordingPath => RecordingUnit.RecordingPath;

    public RecorderContext(IRecordingUnit recordingUnit)
    {
        RecordingUnit = recordingUnit;
        _subscription = recordingUnit.Status
            .Where(status => status.State == RecordingState.Update)
            .ObserveOn(DispatcherScheduler.Current)
            .Subscribe(_ => OnPropertyChanged(nameof(RecordingPath)));
    }

    public void Dispose()
    {
        _subscription.Dispose();
        GC.SuppressFinalize(this);
    }
}
