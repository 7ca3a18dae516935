/*
 * Builds one brief entry for each simulation unit that has an output type, shows them in a sorted,
 * text-filtered collection view, and listens to the engine's published messages on the dispatcher
 * while the context is running. Each message stamps its unit's brief with a time. When the message
 * belongs to the selected item and that unit is simulating, the shown data view is refreshed.
 * Selecting an item copies the unit's running flag, simulation flag and channels into the
 * controller properties, and their change handlers push later edits back to the unit. Disposing
 * cancels the token that ends the message subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ElviLor.Enc.Presentation;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for SimulatorPubView.xaml
/// </summary>
public partial class SimulatorPubView : UserControl
{
    public SimulatorPubView()
    {
        InitializeComponent();
    }
}

[Navigatable("SimulatorPubView")]
public partial class SimulatorPubViewModel : ObservableObject, IDisposable
{
    [ObservableProperty] private SimulatorContext _context;
    [ObservableProperty] private ICollectionView _briefCollectionView;
    [ObservableProperty] private SimulationUnitBrief _selectedBriefItem;
    [ObservableProperty] private ChannelType _selectedChannel;
    [ObservableProperty] private SimulationDataViewModel _dataView;
    
    /// <summary>
    /// Rebuilt on every get from the dictionary's keys, in dictionary enumeration order; every key
    /// has a non-null output type because InitializeSetting skips the others.
    /// </summary>
    public List<string> SimulationUnitBriefKeys => SimulationUnitBrief.Select(v => v.Key.OutputType.Name).ToList();

    /// <summary>
    /// Keyed by output type, so units that share an output type share one data view; it is only
    /// read and written inside dispatcher callbacks.
    /// </summary>
    private readonly Dictionary<Type, SimulationDataViewModel> dataViewTable = new();

    [ObservableProperty] private ConcurrentDictionary<ISimulationUnitMetadata, SimulationUnitBrief> _simulationUnitBrief = new();
    [ObservableProperty] private string _filterText = "";
    [ObservableProperty] private bool _isDataWatching = true;
    [ObservableProperty] private bool _operationOn = true;
    [ObservableProperty] private bool _simulationOn = true;
    [ObservableProperty] private ImmutableList<ChannelType> _channelTypes = ImmutableList<ChannelType>.Empty;

    public SimulatorPubViewModel(SimulatorContext context)
    {
        Context = context;
        _cts = new();

        InitializeSetting();
    }

    private readonly CancellationTokenSource _cts;
    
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
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private void InitializeSetting()
    {
        foreach (var unit in Context.Engine.SimulationUnits)
        {
            if (unit.OutputType == null)
            {
                continue;
            }
            // Without a UnitName, input "A" and output "B" give "A  =>  B", and a unit with no
            // input type gives "＊ B".
            SimulationUnitBrief[unit] = new()
            {
                Type = unit.OutputType,
                Name = unit.UnitName ?? ((unit.InputType != null ? (unit.InputType?.Name ?? "-") + "  =>  " : "＊ ") + (unit.OutputType?.Name ?? " - ")),
                SimulationUnit = unit,
            };
        }
        
        // The view wraps the Values collection taken at this point, so the brief set is fixed
        // after construction.
        BriefCollectionView = CollectionViewSource.GetDefaultView(SimulationUnitBrief.Values);
        BriefCollectionView.SortDescriptions.Add(new(nameof(Net.SimulationUnitBrief.Name), ListSortDirection.Ascending));
        // Blank filter text shows every brief; otherwise any brief whose Name contains the text,
        // ignoring case, passes. OnFilterTextChanged re-runs this filter.
        BriefCollectionView.Filter = obj => obj is SimulationUnitBrief brief && (string.IsNullOrWhiteSpace(FilterText) || brief.Name.IndexOf(FilterText, StringComparison.CurrentCultureIgnoreCase) >= 0);

        // Messages are dropped unless the context is running, then moved to the dispatcher of the
        // constructing thread; the subscription ends when _cts is cancelled in Dispose.
        Context.Engine?.Pubs
            .Where(v => Context.IsRunning)
            .ObserveOn(DispatcherScheduler.Current)
            .Subscribe(UpdateSimulatedMessage, _cts.Token);
    }

    private void UpdateSimulatedMessage(ISimulatedMessage message)
    {
        var item = UpdateMessageBrief(message);
        if (item == null)
        {
            return;
        }
        
        // A brief only matches the selection when both its Type and its Name equal the selected
        // item's.
        if (SelectedBriefItem?.Type != item.Type ||
            SelectedBriefItem?.Name != item.Name)
        {
            return;    
        }
        
        if (item.SimulationUnit == null)
        {
            return;
        }

        if (item.SimulationUnit.SimulationOn)
        {
            InvalidateSampleScript(item.SimulationUnit);
        }
    }

    /// <summary>
    /// Returns null for incomplete messages and for units without a brief. Event becomes the UTC
    /// time with milliseconds in brackets, or "-" when the unit is not connected to the message's
    /// domain.
    /// </summary>
    private SimulationUnitBrief? UpdateMessageBrief(ISimulatedMessage message)
    {
        if (message == null || message.Sample == null || message.SimulationUnit == null)
        {
            return null;
        }

        if (SimulationUnitBrief.TryGetValue(message.SimulationUnit, out var brief))
        {
            brief.Event = message.SimulationUnit.IsConnectedDomain(message.Domain) ? $"[{message.TimeStamp.UtcDateTime:yyyy-MM-dd HH:mm:ss.fff}]" : "-";
        }

        return brief;
    }

    private void UpdateController()
    {
        var unit = SelectedBriefItem?.SimulationUnit;
        if (unit == null)
        {
            return;
        }

        // These setters call the matching change handlers when the value differs, so Start, Stop
        // or a SimulationOn write can reach the unit from here.
        OperationOn = unit.IsRunning;
        SimulationOn = unit.SimulationOn;

        ChannelTypes = unit.ChannelTypes;
        // The last channel becomes the default; an empty channel list keeps the current one.
        if (ChannelTypes.Count > 0)
            SelectedChannel = ChannelTypes[ChannelTypes.Count - 1];

        InvalidateSampleScript(unit);
    }

    private void InvalidateSampleScript(ISimulationUnit unit)
    {
        if (unit == null)
        {
            return;
        }

        // If the value already equals DataView, assigning it again would raise no notification, so
        // PropertyChanged is raised by hand to make bindings re-read the updated source.
        ContainerProvider.Resolve<IDispatcherService>()?.InvokeAsync(() =>
        {
            if (unit.OutputType == null)
            {
                return;
            }

            if (!dataViewTable.TryGetValue(unit.OutputType, out var dataView))
            {
                dataView = new();
                dataViewTable[unit.OutputType] = dataView;
            }

            // Editing is allowed only while simulation is off; this uses the view model's flag,
            // not the unit's.
            dataView.IsReadOnly = SimulationOn;
            dataView.UpdateSource(unit.Output);
            if (DataView == dataView)
            {
                OnPropertyChanged(nameof(DataView));
                return;
            }
            
            DataView = dataView;
        });
    }
    
    [RelayCommand]
    private void SetOutput()
    {
        var unit = SelectedBriefItem?.SimulationUnit;
        if (unit?.OutputType == null)
        {
            return;
        }

        // Replaces the output with a fresh instance built by the output type's parameterless
        // constructor.
        unit.Output = Activator.CreateInstance(unit.OutputType);
    }
    
    [RelayCommand]
    private void WriteOutput()
    {
        var unit = SelectedBriefItem?.SimulationUnit;
        if (unit == null)
        {
            return;
        }

        // Sends the selected unit on the selected channel; the returned task is not awaited.
        Context.Engine.HandleAsync(SelectedChannel, null, 0, unit);
    }

    partial void OnFilterTextChanged(string value) => BriefCollectionView?.Refresh();
    
    partial void OnSelectedBriefItemChanged(SimulationUnitBrief value)
    {
        if (value == null)
        {
            return;
        }

        UpdateController();
    }

    /// <summary>
    /// Starts or stops the selected unit to follow the toggle; with nothing selected, only the
    /// property changes.
    /// </summary>
    partial void OnOperationOnChanged(bool value)
    {
        if (SelectedBriefItem?.SimulationUnit != null)
        {
            if (value)
            {
                SelectedBriefItem?.SimulationUnit.Start();
            }
            else
            {
                SelectedBriefItem?.SimulationUnit.Stop();
            }    
        }
    }
    
    partial void OnSimulationOnChanged(bool value)
    {
        if (SelectedBriefItem?.SimulationUnit != null)
        {
            SelectedBriefItem.SimulationUnit.SimulationOn = value;
        }

        // Keeps the shown data view's read-only state in step with the new simulation flag.
        if (DataView != null)
        {
            DataView.IsReadOnly = SimulationOn;
        }
    }
}
