using System.Text.Json;

namespace ElviLor.Enc.Net;

/// <summary>
/// One member or array element of an inspected sample, with its children keyed by their last path
/// segment.
/// </summary>
public class TypeInspectionData
{
    private static readonly NumericArrayConverterFactory arrayConverters = new();

    public Type? TargetType { get; init; }
    public bool IsPrimitive { get; init; }
    public required Type PropertyType { get; init; }
    public required string PropertyPath { get; init; }
    public int[] Indices { get; init; } = [];
    public object? Value { get; init; }
    public TypeInspectionData? Parent { get; private set; }
    public Dictionary<string, TypeInspectionData> Childrens { get; } = new();

    /// <summary>
    /// The last segment of the path, as "Speed" or "[2]".
    /// </summary>
    public string DisplayName => PropertyPath[(PropertyPath.LastIndexOf('.') + 1)..];

    public string DisplayType => PropertyType.Name;

    public string HeaderTooltip => $"{PropertyPath} ({PropertyType.FullName})";

    /// <summary>
    /// The names of the JSON array converters that convert this node's type.
    /// </summary>
    public IEnumerable<string> Converters => arrayConverters.CanConvert(PropertyType)
        ? [arrayConverters.CreateConverter(PropertyType, JsonSerializerOptions.Default)!.GetType().Name]
        : [];

    public void SetParent(TypeInspectionData parent) => Parent = parent;
}

/// <summary>
/// The node found for a path: Result is false when a segment before the last is missing.
/// </summary>
public record InspectionParent(int Depth, TypeInspectionData? Value, bool Result);
