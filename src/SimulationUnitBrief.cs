using CommunityToolkit.Mvvm.ComponentModel;

namespace ElviLor.Enc.Net;

/// <summary>
/// One row of the publisher pane: a unit with an output type and the time of its last message.
/// </summary>
public partial class SimulationUnitBrief : ObservableObject
{
    public required Type Type { get; init; }
    public required string Name { get; init; }
    public required ISimulationUnit SimulationUnit { get; init; }

    [ObservableProperty]
    private string _event = "-";
}
