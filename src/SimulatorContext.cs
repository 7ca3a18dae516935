namespace ElviLor.Enc.Net;

/// <summary>
/// What the simulator screens share: the engine the host hands in.
/// </summary>
public class SimulatorContext(ISimulationEngine engine)
{
    public ISimulationEngine Engine { get; } = engine;

    public bool IsRunning => Engine.IsRunning;
}
