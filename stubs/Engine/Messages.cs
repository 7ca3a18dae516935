// Stand-in for the simulation engine that the host hands in: the sample message types it carries.
namespace ElviLor.Enc.Net.Engine;

public enum TrackMode
{
    Idle,
    Search,
    Track,
}

public class Position
{
    public double Latitude { get; set; } = 37.5;
    public double Longitude { get; set; } = 127.0;
    public float Altitude { get; set; }
}

public class TrackReport
{
    public int TrackId { get; set; } = 1;
    public TrackMode Mode { get; set; } = TrackMode.Search;
    public double Speed { get; set; } = 12.5;
    public Position Position { get; set; } = new();
    public short[] Amplitudes { get; set; } = new short[8];
}

public class NavigationStatus
{
    public uint Sequence { get; set; }
    public double Heading { get; set; } = 90;
    public Position Position { get; set; } = new();
    public Position[] Waypoints { get; set; } = [new(), new()];
}

public class ControlCommand
{
    public ushort Code { get; set; } = 1;
    public TrackMode Mode { get; set; }
    public byte[] Payload { get; set; } = new byte[4];
    public char[] Operator { get; set; } = "OP1".ToCharArray();
}
