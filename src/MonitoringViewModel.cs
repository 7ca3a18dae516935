/*
 * Feeds an IMonitoringUnit's stats, message and event streams into bindable collections. The
 * constructor builds the collections and the Stats collection view before InitializeMonitoring
 * sets the view's filter. It then subscribes to all three streams on the dispatcher with the token
 * of _cts, and Dispose cancels that token to end them. Changing the filter text refreshes the view
 * so that only stats whose type name contains the text stay visible.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ElviLor.Enc.Presentation;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;

namespace ElviLor.Enc.Net;

[Navigatable(nameof(MonitoringView))]
public partial class MonitoringViewModel : ObservableObject, IDisposable
{
    #region Field
    readonly CancellationTokenSource _cts;
    readonly IMonitoringUnit monitoringUnit;
    #endregion

    #region Property
    [ObservableProperty]
    ObservableCollection<IMonitoringStats> _stats;

    [ObservableProperty]
    ICollectionView _statsCollectionView;

    [ObservableProperty]
    string _statsFilterText = string.Empty;

    [ObservableProperty]
    ObservableCollection<LogEntry> _eventLogs;

    [ObservableProperty]
    ObservableCollection<LogEntry> _histories;
    #endregion

    public MonitoringViewModel(IMonitoringUnit monitoringUnit)
    {
        this.monitoringUnit = monitoringUnit;
        _cts = new CancellationTokenSource();

        Stats = new();
        EventLogs = new();
        Histories = new();

        // Must run before InitializeMonitoring, which assigns the filter on this view.
        StatsCollectionView = CollectionViewSource.GetDefaultView(Stats);

        InitializeMonitoring();
    }

    #region Dispose
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _cts.Cancel();
            _cts.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion

    [RelayCommand]
    void Reset()
    {
        // Clears the unit's counters as well as the list; stats reappear as the unit publishes
        // them again.
        monitoringUnit.ClearStats();
        Stats.Clear();
    }

    [RelayCommand]
    void ClearHistories()
    {
        Histories.Clear();
    }

    [RelayCommand]
    void ClearEventLog()
    {
        EventLogs.Clear();
    }

    partial void OnStatsFilterTextChanged(string value)
    {
        // The filter reads StatsFilterText each time it runs, so the view must be told to
        // re-evaluate every item.
        StatsCollectionView.Refresh();
    }


    bool OnFilterStatsCollection(object v)
    {
        // Blank or whitespace text shows every item; items that are not IMonitoringStats are also
        // kept.
        if (string.IsNullOrWhiteSpace(StatsFilterText)) return true;

        if (v is IMonitoringStats stats)
        {
            return stats.Type.Name.IndexOf(StatsFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
        
        return true;
    }

    /// <summary>
    /// Follows the monitoring unit on the dispatcher until _cts is cancelled: each type's stats go
    /// into Stats once, each message into Histories and each event into EventLogs.
    /// </summary>
    void InitializeMonitoring()
    {
        StatsCollectionView.Filter = OnFilterStatsCollection;

        // DispatcherScheduler.Current is read on the constructing thread, so collection changes
        // run on that thread's dispatcher; the Contains check keeps one entry per stats object
        // when it is republished.
        monitoringUnit.Stats.ObserveOn(DispatcherScheduler.Current).Subscribe(stats =>
        {
            if (!Stats.Contains(stats)) Stats.Add(stats);
        }, _cts.Token);
        monitoringUnit.Messages.ObserveOn(DispatcherScheduler.Current)
            .Subscribe(message => Histories.Add(CreateHistoryLogEntry(message)), _cts.Token);
        monitoringUnit.Events.ObserveOn(DispatcherScheduler.Current)
            .Subscribe(eventLog => EventLogs.Add(CreateEventLogEntry(eventLog)), _cts.Token);
    }

    LogEntry CreateHistoryLogEntry(IMonitoringMessage message)
    {
        // Indices run on from the last entry: with entries 0, 1 and 2 the next is 3, and after
        // ClearHistories numbering restarts at 0.
        return new LogEntry()
        {
            Index = Histories.Count is 0 ? 0 : Histories[Histories.Count- 1].Index + 1,
            TimeStamp = message.TimeOffset,
            Message = $" {message.Channel.ToString().ToUpper()} {message.Pub} {message.Sub} {message.Type}"
        };
    }

    LogEntry CreateEventLogEntry(IMonitoringEvent eventLog)
    {
        // Numbered like history entries but separately from them: the first event after
        // ClearEventLog gets index 0.
        return new LogEntry()
        {
            Index = EventLogs.Count is 0 ? 0 : EventLogs[EventLogs.Count - 1].Index + 1,
            TimeStamp = eventLog.TimeOffset,
            Message = eventLog.Event
        };
    }
}
