/*
 * Builds a logging screen from a set of recording units. Each unit is sorted by its flags into a
 * publisher map, a subscriber map or both, keyed by its type. Its status stream is moved onto the
 * dispatcher and appended as numbered log entries. The recording path starts from the last unit's
 * stored setting. Later changes push that path to every unit and ask the provider to persist it.
 * Two collection views filter the maps by type name, and disposing cancels the token that ends the
 * status subscriptions.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Windows.Data;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ElviLor.Enc.Net.UI.Models;
using ElviLor.Enc.Presentation;

using Microsoft.WindowsAPICodePack.Dialogs;

namespace ElviLor.Enc.Net;

[Navigatable(nameof(LoggingView))]
public partial class LoggingViewModel : ObservableObject, IDisposable
{
    private readonly IRecorderSettingProvider? _provider;
    private readonly CancellationTokenSource _cts;
    private readonly IRecordingUnit[]? _recordingUnits;

    /// <summary>
    /// Keyed by the unit's Type, so TryAdd drops a later unit of the same type from the map, though
    /// that unit is still subscribed for log entries.
    /// </summary>
    private readonly ConcurrentDictionary<Type, RecorderContext> pubRecorders = new();
    private readonly ConcurrentDictionary<Type, RecorderContext> subRecorders = new();

    [ObservableProperty]
    private string? _recordingPath;

    [ObservableProperty]
    [NotNull]
    private ICollectionView? _subCollectionView;
    [ObservableProperty]
    [NotNull]
    private string _subFilterText = string.Empty;

    [ObservableProperty]
    [NotNull]
    private ICollectionView? _pubCollectionView;
    [ObservableProperty]
    [NotNull]
    private string _pubFilterText = string.Empty;

    [ObservableProperty]
    private RecorderContext? _selectedRecorder;

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<LogEntry>? _logEntries;

    public LoggingViewModel() : this([])
    {
    }

    public LoggingViewModel(params IRecordingUnit[] recordingUnits)
    {
        _provider = ContainerProvider.Resolve<IRecorderSettingProvider>();
        _recordingUnits = recordingUnits;
        _cts = new();

        LogEntries = [];
        // With no units, the collection views and recording path are left unset and no filters are
        // installed.
        if (_recordingUnits.Length > 0)
        {
            foreach (var item in recordingUnits)
            {
                if (item.Type is not null)
                {
                    if (item.PubSubType.HasFlag(PubSubType.Publisher))
                    {
                        pubRecorders.TryAdd(item.Type, new RecorderContext(item));
                    }
                    if (item.PubSubType.HasFlag(PubSubType.Subscriber))
                    {
                        subRecorders.TryAdd(item.Type, new RecorderContext(item));
                    }
                    // ObserveOn moves each status onto the dispatcher thread before LogEntries, a
                    // UI-bound collection, is touched; cancelling _cts in Dispose ends the
                    // subscription.
                    item.Status.ObserveOn(DispatcherScheduler.Current).Subscribe(status =>
                    {
                        // The index is one past the last entry's, or 0 when the list is empty, so
                        // after ClearEntries numbering restarts at 0; a last index of 4 gives 5.
                        LogEntries.Add(new() { Index = LogEntries.Count != 0 ? LogEntries[^1].Index + 1 : 0, TimeStamp = status.TimeStamp, Message = GetMessage(status), });
                    }, _cts.Token);
                }
            }

            // Only the last unit supplies the initial path, and the provider's stored setting wins
            // over that unit's own RecordingPath.
            var current = recordingUnits[^1];
            var setting = _provider?.GetSetting(current);
            // Writing the backing field skips OnRecordingPathChanged, so construction does not
            // push the path back into every unit or persist it; the change notification is raised
            // by hand instead.
            _recordingPath = setting?.RecordingPath ?? current.RecordingPath;
            OnPropertyChanged(nameof(RecordingPath));

            PubCollectionView = CollectionViewSource.GetDefaultView(pubRecorders.Values);
            SubCollectionView = CollectionViewSource.GetDefaultView(subRecorders.Values);
            InitializeSetting();
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _cts.Cancel();
            _cts.Dispose();
            SelectedRecorder?.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Both filters pass every item when their text is blank; otherwise a RecorderContext passes
    /// only if its type name contains the text, ignoring case, so "pos" matches "GpsPosition".
    /// </summary>
    private void InitializeSetting()
    {
        // Initialize the filter for the publisher view
        PubCollectionView.Filter = delegate (object? v)
        {
            if (string.IsNullOrWhiteSpace(PubFilterText))
            {
                return true;
            }

            if (v is RecorderContext recorder)
            {
                return recorder.RecordingUnit.Type.Name.IndexOf(PubFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            return true;
        };

        // Initialize the filter for the subscriber view
        SubCollectionView.Filter = delegate (object? v)
        {
            if (string.IsNullOrWhiteSpace(SubFilterText))
            {
                return true;
            }

            if (v is RecorderContext recorder)
            {
                return recorder.RecordingUnit.Type.Name.IndexOf(SubFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            return true;
        };
    }

    [RelayCommand]
    private void ClearEntries()
    {
        LogEntries.Clear();
    }

    private string GetMessage(IRecordingStatus status)
    {
        // The count suffix appears only when non-zero: a Write status with CurrentCount 3 gives
        // "[T] Write Logging. Current Count => 3".
        var count = status.CurrentCount != 0 ? $" Current Count => {status.CurrentCount}" : "";
        return status.State switch
        {
            RecordingState.Start => $"[{status.Type}] Start Logging.",
            RecordingState.Stop => $"[{status.Type}] Stop Logging.",
            RecordingState.Complete => $"[{status.Type}] Completed Logging.",
            RecordingState.Update => $"[{status.Type}] Update Settings.",
            RecordingState.Write => $"[{status.Type}] Write Logging.{count}",
            RecordingState.WriteFailed => $"[{status.Type}] Write Logging Fail.{count}",
            _ => $"[{status.Type}] Logging",
        };
    }

    [RelayCommand]
    private void SelectDirectory()
    {
        var dialog = new CommonOpenFileDialog();
        dialog.InitialDirectory = ".";
        dialog.IsFolderPicker = true;
        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
        {
            RecordingPath = dialog.FileName!;
        }
    }

    /// <summary>
    /// Runs on every set after construction. The units share the one path, and each is told to
    /// Update. UpdateSettingAsync is not awaited, so the loop does not wait for persistence.
    /// </summary>
    partial void OnRecordingPathChanged(string? value)
    {
        if (_recordingUnits is not null)
        {
            foreach (var unit in _recordingUnits)
            {
                unit.RecordingPath = value;
                unit.Update();
                _provider?.UpdateSettingAsync(unit).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Refresh makes the view re-run its filter delegate against the new text.
    /// </summary>
    partial void OnSubFilterTextChanged(string value)
    {
        SubCollectionView.Refresh();
    }

    partial void OnPubFilterTextChanged(string value)
    {
        PubCollectionView.Refresh();
    }
}
