using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ElviLor.Enc.Net;

/// <summary>
/// One input type of the subscriber pane, with a brief per target domain.
/// </summary>
public partial class SimulatedMessageGroup : ObservableObject
{
    public required Type Type { get; init; }
    public required string Name { get; init; }
    public ConcurrentDictionary<int, SimulatedMessageBrief> Briefs { get; } = new();

    /// <summary>
    /// The selected brief in this group's list; -1 when none is.
    /// </summary>
    [ObservableProperty]
    private int _groupSelectedIdx = -1;
}

/// <summary>
/// The last message of one input type received in one domain.
/// </summary>
public partial class SimulatedMessageBrief : ObservableObject
{
    public required Type Type { get; init; }
    public int Domain { get; init; }
    public required string Name { get; init; }

    [ObservableProperty]
    private string _event = "-";

    [ObservableProperty]
    private object? _sample;
}
