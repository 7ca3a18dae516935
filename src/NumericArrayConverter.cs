/*
 * Serializes arrays of the ten primitive number types as JSON arrays of numbers and reads them
 * back. The factory picks one concrete converter by exact array type. Each concrete converter
 * supplies only how a single number token is read, while the shared generic base writes elements
 * through the serializer and parses the array token by token. With the factory in the serializer
 * options, a byte[] becomes an array of numbers instead of the default Base64 string.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ElviLor.Enc.Net;

/// <summary>
/// This factory maps each supported element type to one concrete converter. An array of a nullable
/// number type is left to the serializer's own array handling, which writes and reads null elements.
/// </summary>
public class NumericArrayConverterFactory : JsonConverterFactory {
    /// <summary>
    /// Matches exact array types only, so sbyte[], char[], jagged arrays and lists fall through to
    /// other converters.
    /// </summary>
    public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(byte[]) ||
                                                           typeToConvert == typeof(short[]) ||
                                                           typeToConvert == typeof(ushort[]) ||
                                                           typeToConvert == typeof(int[]) ||
                                                           typeToConvert == typeof(uint[]) ||
                                                           typeToConvert == typeof(long[]) ||
                                                           typeToConvert == typeof(ulong[]) ||
                                                           typeToConvert == typeof(float[]) ||
                                                           typeToConvert == typeof(double[]) ||
                                                           typeToConvert == typeof(decimal[]);

    /// <summary>
    /// Repeats the same ten checks as CanConvert, so a type added to one list must also be added to
    /// the other.
    /// </summary>
    public override JsonConverter? CreateConverter(Type typeToConvert, JsonSerializerOptions options) {
        if (typeToConvert == typeof(byte[])) {
            return new ByteArrayConverter();
        }

        if (typeToConvert == typeof(short[])) {
            return new ShortArrayConverter();
        }

        if (typeToConvert == typeof(ushort[])) {
            return new UShortArrayConverter();
        }

        if (typeToConvert == typeof(int[])) {
            return new IntArrayConverter();
        }

        if (typeToConvert == typeof(uint[])) {
            return new UIntArrayConverter();
        }

        if (typeToConvert == typeof(long[])) {
            return new LongArrayConverter();
        }

        if (typeToConvert == typeof(ulong[])) {
            return new ULongArrayConverter();
        }

        if (typeToConvert == typeof(float[])) {
            return new SingleArrayConverter();
        }

        if (typeToConvert == typeof(double[])) {
            return new DoubleArrayConverter();
        }

        if (typeToConvert == typeof(decimal[])) {
            return new DecimalArrayConverter();
        }

        // Only reached when called for a type that CanConvert rejected.
        return null;
    }
}

/// <summary>
/// Writing is shared because the serializer already knows how to write each element type, so
/// subclasses supply only GetValue for reading.
/// </summary>
public abstract class NumericArrayConverter<T> : JsonConverter<T[]> {
    /// <summary>
    /// Called with the reader on a Number token and must not advance it. The typed getters throw a
    /// FormatException when the number doesn't fit, such as 300 into byte or 1.5 into int, and that
    /// aborts the whole read.
    /// </summary>
    protected abstract T GetValue(ref Utf8JsonReader reader);
    public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(T[]) || typeToConvert == typeof(T?[]);

    public override void Write(Utf8JsonWriter writer, T[] value, JsonSerializerOptions options) {
        if (value == null) {
            writer.WriteNull("");
            return;
        }

        writer.WriteStartArray();
        for (var i = 0; i < value.Length; i++) {
            // Every element is written as its own number type, so floats and doubles round-trip
            // exactly. NaN or infinity is refused unless the options allow named literals, and the
            // whole array write fails.
            JsonSerializer.Serialize(writer, value[i], options);
        }

        writer.WriteEndArray();
    }

    /// <summary>
    /// Expects the reader on StartArray and leaves it on the matching EndArray, as the serializer
    /// requires of a converter. Input [1, 2, 3] collects three values and returns a three-element
    /// array, and [] returns an empty array.
    /// </summary>
    public override T[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
        if (reader.TokenType == JsonTokenType.StartArray) {
            // The length isn't known until EndArray, so values are buffered in a list and copied
            // out once at the end.
            List<T> v = [];

            while (reader.Read()) {
                switch (reader.TokenType) {
                    case JsonTokenType.Number:
                        v.Add(GetValue(ref reader));
                        break;
                    case JsonTokenType.EndArray:
                        return v.ToArray();
                    case JsonTokenType.Comment:
                        break;
                    // A null, string, boolean, nested array or object element fails the read, so
                    // there is no per-element null here.
                    default:
                        throw new Exception($"Unexpected token when reading bytes: {reader.TokenType}");
                }
            }

            // Reached when the input ends before the closing bracket, as in a truncated [1, 2.
            throw new Exception("Unexpected end when reading bytes.");
        }

        throw new Exception($"Unexpected token parsing binary. Expected StartArray, got {reader.TokenType}.");
    }
}

/// <summary>
/// Each concrete converter maps its element type to the matching typed getter on the reader.
/// </summary>
public class ByteArrayConverter : NumericArrayConverter<byte> {
    protected override byte GetValue(ref Utf8JsonReader reader) => reader.GetByte();
}

public class ShortArrayConverter : NumericArrayConverter<short> {
    protected override short GetValue(ref Utf8JsonReader reader) => reader.GetInt16();
}

public class UShortArrayConverter : NumericArrayConverter<ushort> {
    protected override ushort GetValue(ref Utf8JsonReader reader) => reader.GetUInt16();
}

public class IntArrayConverter : NumericArrayConverter<int> {
    protected override int GetValue(ref Utf8JsonReader reader) => reader.GetInt32();
}

public class UIntArrayConverter : NumericArrayConverter<uint> {
    protected override uint GetValue(ref Utf8JsonReader reader) => reader.GetUInt32();
}

public class LongArrayConverter : NumericArrayConverter<long> {
    protected override long GetValue(ref Utf8JsonReader reader) => reader.GetInt64();
}

public class ULongArrayConverter : NumericArrayConverter<ulong> {
    protected override ulong GetValue(ref Utf8JsonReader reader) => reader.GetUInt64();
}

public class SingleArrayConverter : NumericArrayConverter<float> {
    protected override float GetValue(ref Utf8JsonReader reader) => reader.GetSingle();
}

public class DoubleArrayConverter : NumericArrayConverter<double> {
    protected override double GetValue(ref Utf8JsonReader reader) => reader.GetDouble();
}

public class DecimalArrayConverter : NumericArrayConverter<decimal> {
    /// <summary>
    /// Parses the token as decimal, so a number like 0.1 keeps its exact decimal value instead of
    /// passing through double.
    /// </summary>
    protected override decimal GetValue(ref Utf8JsonReader reader) => reader.GetDecimal();
}
