/*
 * Builds a name-sorted, filterable list of message groups, one per simulation unit input type,
 * each holding one brief per target domain, then keeps those briefs current from the engine's
 * subscription stream while the context is running. Incoming messages are observed on the
 * dispatcher of the constructing thread and matched by the sample's runtime type and the domain
 * from GetSendSW. When the matching brief is selected and data watching is on, or when the
 * selection changes, a cached read-only data view for that type and domain is refreshed and
 * exposed as DataView.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using ElviLor.Enc.Presentation;
using Microsoft.Extensions.DependencyInjection;

namespace ElviLor.Enc.Net;

[Navigatable("SimulatorSubView")]
public partial class SimulatorSubViewModel : ObservableObject
{
    [ObservableProperty]
    private SimulatorContext _context;

    private readonly ITypeUtil typeUtil;

    [ObservableProperty]
    private ICollectionView _messageCollectionView;

    [ObservableProperty]
    private SimulatedMessageBrief? _selectedMessageItem;

    [ObservableProperty]
    private SimulationDataViewModel _dataView;

    /// <summary>
    /// Builds a new list of group names on every read.
    /// </summary>
    public List<string> MessageGroupKeys => messageGroup.Keys.Select(v => v.Name).ToList();

    private readonly ConcurrentDictionary<Type, SimulatedMessageGroup> messageGroup = new();

    [ObservableProperty]
    private string _filterText = "";

    [ObservableProperty]
    private bool _isDataWatching = true;

    public SimulatorSubViewModel(SimulatorContext context)
    {
        Context = context;

        this.typeUtil = Presentation.ContainerProvider.Resolve<ITypeUtil>()!;

        InitializeSetting();
    }

    /// <summary>
    /// One read-only data view per (sample type, domain), created on first need and reused when the
    /// same brief is shown again.
    /// </summary>
    private Dictionary<(Type, int), SimulationDataViewModel> dataViewTable = new();

    private void InitializeSetting()
    {
        foreach (var unit in Context.Engine.SimulationUnits.Where(v => v.InputType != null))
        {
            if (unit.InputType == null)
            {
                continue;
            }

            var inputType = unit.InputType;
            // Units sharing an input type merge into one group, and a domain already present is
            // skipped, so the first unit that lists a domain creates its brief.
            if (!messageGroup.TryGetValue(inputType, out var grp))
            {
                grp = new SimulatedMessageGroup()
                {
                    Type = inputType,
                    Name = inputType.Name
                };
                messageGroup.TryAdd(inputType, grp);
            }

            foreach (var domain in unit.TargetDomains)
            {
                if (!grp.Briefs.ContainsKey(domain.Domain))
                {
                    _ = grp.Briefs.TryAdd(domain.Domain, new SimulatedMessageBrief()
                    {
                        
                        Type = inputType,
                        Domain = domain.Domain,
                        Name = inputType.Name,
                        Event = "-",
                        Sample = null,
                    });
                }
            }
        }


        MessageCollectionView = CollectionViewSource.GetDefaultView(messageGroup.Values);
        MessageCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        // Case-insensitive substring match on the group name, with a blank filter showing every
        // group; for example "pos" matches a group named "GpsPosition". OnFilterTextChanged
        // re-runs it.
        MessageCollectionView.Filter = obj =>
        {
            if (obj is not SimulatedMessageGroup grp)
            {
                return false;
            }
            return string.IsNullOrWhiteSpace(FilterText) || grp.Name.IndexOf(FilterText, StringComparison.CurrentCultureIgnoreCase) > -1;
        };

        // Receive processing message
        Context.Engine.Subs.Where(v => Context.IsRunning).ObserveOn(DispatcherScheduler.Current).Subscribe(UpdateSimulatedMessage);
    }

    /// <summary>
    /// Runs on the dispatcher thread because of ObserveOn; messages without a sample are dropped.
    /// </summary>
    private void UpdateSimulatedMessage(ISimulatedMessage message)
    {
        if (message == null || message.Sample == null)
        {
            return;
        }

        UpdateMessageBrief(message);
    }

    private void UpdateMessageBrief(ISimulatedMessage message)
    {
        if (message == null || message.Sample == null || message.SimulationUnit == null)
        {
            return;
        }

        // The lookup uses the sample's exact runtime type, so a sample whose type differs from a
        // unit's declared input type finds no group and is ignored.
        var type = message.Sample.GetType();
        if (messageGroup.TryGetValue(type, out var grp))
        {
            // Falls back to domain 0 when typeUtil is null; a domain with no brief in the group
            // leaves the message ignored.
            var domain = typeUtil?.GetSendSW(message.Sample) ?? 0;

            if (!grp.Briefs.TryGetValue(domain, out var domainData))
            {
                return;
            }

            // Shows the message time in UTC, with milliseconds, in square brackets.
            domainData.Event = $"[{message.TimeStamp.UtcDateTime:yyyy-MM-dd HH:mm:ss.fff}]";
            domainData.Sample = message.Sample;

            // Other messages only update their brief's text and sample, so the data view changes
            // just for the selected brief.
            if (SelectedMessageItem != null &&
                SelectedMessageItem.Type == type &&
                SelectedMessageItem.Domain == domain &&
                IsDataWatching)
            {
                InvalidateSampleScript((type, domain), message.Sample);
            }
        }
    }

    private void InvalidateSampleScript((Type, int) key, object sample)
    {
        var dispatcher = ContainerProvider.Resolve<IDispatcherService>()!;
        Action update = () =>
        {
            
            if (!dataViewTable.TryGetValue(key, out var dataView))
            {
                dataView = new SimulationDataViewModel() { IsReadOnly = true };
                dataViewTable[key] = dataView;
            }
            dataView.UpdateSource(sample);

            // Assigning the same instance would raise no change notification, so it is raised by
            // hand to make bindings re-read the updated data.
            if (DataView == dataView)
            {
                OnPropertyChanged(nameof(DataView));
            }
            else
            {
                DataView = dataView;
            }
           
        };

        // Runs inline on the UI thread and otherwise queues the update on the dispatcher.
        if (dispatcher.CheckAccess())
        {
            update.Invoke();
        }
        else
        {
            _ = dispatcher?.InvokeAsync(update);
        }
    }

    /// <summary>
    /// Derives the key from the sample itself; a brief that has not received a message yet has a
    /// null sample, and the current DataView then stays as it is.
    /// </summary>
    private void InvalidateSampleScript(object sample)
    {
        if (sample == null)
        {
            return;
        }

        var type = sample.GetType();
        var domain = typeUtil?.GetSendSW(sample) ?? 0;

        InvalidateSampleScript((type, domain), sample);
    }

    
    partial void OnFilterTextChanged(string value)
    {
        this.MessageCollectionView?.Refresh();
    }
    
    /// <summary>
    /// Clears the selected index of every other group so that only the group holding the new
    /// selection keeps a selected row, then shows the selected brief's latest sample.
    /// </summary>
    partial void OnSelectedMessageItemChanged(SimulatedMessageBrief? value)
    {
        if (value?.Type == null)
        {
            return;
        }

        foreach (var (type, grp) in messageGroup)
        {
            if (type != value.Type && grp.GroupSelectedIdx >= 0)
            {
                grp.GroupSelectedIdx = -1;
            }
        }

        InvalidateSampleScript(value.Sample!);
    }

}
