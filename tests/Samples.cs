namespace ElviLor.Enc.Net.Tests;

public enum Mode { Idle, Track }

public class Inner
{
    public double Speed { get; set; }
    public string? Name { get; set; }
}

/// <summary>
/// A sample with numbers, an enum, a string, arrays and nested classes.
/// </summary>
public class Sample
{
    public int Id { get; set; }
    public Mode Mode { get; set; }
    public int? Heading { get; set; }
    public int[] Values { get; set; } = [];
    public byte[,] Grid { get; set; } = new byte[0, 0];
    public Inner Inner { get; set; } = new();
    public Inner?[] Items { get; set; } = [];
}
