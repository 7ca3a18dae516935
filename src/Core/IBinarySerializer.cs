namespace ElviLor.Enc.Net.Core;

/// <summary>
/// A serializer with a fixed binary layout per type.
/// </summary>
public interface IBinarySerializer : ISerializer
{
    /// <summary>
    /// The encoded size of the type's fixed part; strings and arrays add their contents to it.
    /// </summary>
    int Size(Type type);
}
