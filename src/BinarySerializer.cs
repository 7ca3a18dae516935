/*
 * Turns an object into a flat byte layout and back, and replays a file of such records. Encode
 * sizes a buffer with Size, and EncodeDirect writes offset zero bytes before walking the value's
 * type through Write, WriteBody and WriteNumber. Decode skips the same offset and walks the type
 * through Read, ReadBody and ReadNumber, so both sides must visit members in the same order, which
 * Members supplies to each. The littleEndian constructor argument sets the byte order of every
 * number. BinaryPlayerSchema loads the whole file once and decodes one record per ReadAsync call.
 */
using System.IO;
using System.Reflection;
using System.Text;
using ElviLor.Enc.Common;
using ElviLor.Enc.Net.Core;

namespace ElviLor.Enc.Net;

/// <summary>
/// Encodes a sample into bytes and back.
/// </summary>
public interface ISerializer
{
    /// <summary>
    /// False, with an empty buffer, when the sample is null or holds a type that cannot be encoded.
    /// </summary>
    bool Encode(object? sample, out byte[] buffer);

    /// <summary>
    /// Writes the encoded sample into the buffer after its writer index.
    /// </summary>
    void EncodeDirect(object sample, IByteBuffer buffer);
}

/// <summary>
/// Writes a sample's public writable properties and fields, in declaration order, with no names or
/// type tags: the reader must know the type. Numbers take their own size in the chosen byte order,
/// enums their underlying type's, a bool one byte; a string is an Int32 byte count (-1 for null)
/// and its UTF-8 bytes; an array is one Int32 length per dimension (-1 for null) and its elements
/// in row-major order; a class or nullable value starts with a byte that is 0 for null.
/// </summary>
public class BinarySerializer(int offset, bool littleEndian) : IBinarySerializer
{
    const BindingFlags publicInstance = BindingFlags.Public | BindingFlags.Instance;

    public bool Encode(object? sample, out byte[] buffer)
    {
        // The out parameter is set before the null check, so every failing path hands back an
        // empty array.
        buffer = [];
        if (sample is null) return false;
        try
        {
            // Size is only the starting capacity: string bytes and array elements go past it, and
            // the buffer grows as it is written.
            var target = UnPooled.Buffer(Size(sample.GetType()));
            EncodeDirect(sample, target);
            // This copies just the written bytes, so the result can be longer than Size when
            // strings or arrays are present.
            buffer = target.ToArray();
            return true;
        }
        catch (NotSupportedException)
        {
            // PrimitiveSize and WriteNumber throw this for a type with no encoding, and that
            // becomes a false return instead of an exception.
            return false;
        }
    }

    public void EncodeDirect(object sample, IByteBuffer buffer)
    {
        // Each sample carries its own zero prefix, and Decode drops the same number of bytes
        // before every sample.
        buffer.WriteBytes(new byte[offset]);
        Write(buffer, sample.GetType(), sample);
    }

    /// <summary>
    /// Reads one sample of the type from the buffer's reader index on.
    /// </summary>
    public object? Decode(Type type, IByteBuffer buffer)
    {
        buffer.ReadBytes(offset);
        return Read(buffer, type);
    }

    public int Size(Type type) => offset + FixedSize(type);

    /// <summary>
    /// The list holds readable, writable, non-indexer properties first, then non-readonly fields,
    /// so reading and writing agree on the member order.
    /// </summary>
    static IEnumerable<PropertyMember> Members(Type type) =>
        type.GetProperties(publicInstance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
            .Select(p => new PropertyMember(p))
            .Concat(type.GetFields(publicInstance).Where(f => !f.IsInitOnly).Select(f => new PropertyMember(f)));

    /// <summary>
    /// This is true for every reference type, including string and arrays, and for
    /// Nullable&lt;T&gt;.
    /// </summary>
    static bool HasNullFlag(Type type) => !type.IsValueType || Nullable.GetUnderlyingType(type) != null;

    static int FixedSize(Type type)
    {
        // Strings and arrays mark null with a -1 length, not a flag byte, so only other classes
        // and nullables count the extra byte. For example, a class holding an int and a string
        // gives 1 + 4 + 4 = 9.
        var flag = HasNullFlag(type) && type != typeof(string) && !type.IsArray ? 1 : 0;
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsEnum) type = Enum.GetUnderlyingType(type);
        if (type == typeof(string)) return 4;
        // Only the per-dimension length headers count here; the elements vary with the data.
        if (type.IsArray) return 4 * type.GetArrayRank();
        if (type.IsPrimitive || type == typeof(decimal)) return PrimitiveSize(type);
        return flag + Members(type).Sum(m => FixedSize(m.GetActualType()));
    }

    static int PrimitiveSize(Type type) => Type.GetTypeCode(type) switch
    {
        TypeCode.Boolean or TypeCode.Byte or TypeCode.SByte => 1,
        TypeCode.Char or TypeCode.Int16 or TypeCode.UInt16 => 2,
        TypeCode.Int32 or TypeCode.UInt32 or TypeCode.Single => 4,
        TypeCode.Int64 or TypeCode.UInt64 or TypeCode.Double => 8,
        TypeCode.Decimal => 16,
        _ => throw new NotSupportedException($"{type} cannot be encoded."),
    };

    void Write(IByteBuffer buffer, Type type, object? value)
    {
        if (type == typeof(string))
        {
            var bytes = value is string text ? Encoding.UTF8.GetBytes(text) : null;
            WriteNumber(buffer, bytes?.Length ?? -1);
            buffer.WriteBytes(bytes);
        }
        else if (type.IsArray)
        {
            if (value is not Array array)
            {
                WriteNumber(buffer, -1);
                // A null array still writes one Int32 per dimension, so the header size stays
                // fixed; Read checks only the first length for -1.
                for (var d = 1; d < type.GetArrayRank(); d++) WriteNumber(buffer, 0);
                return;
            }
            for (var d = 0; d < array.Rank; d++) WriteNumber(buffer, array.GetLength(d));
            var elementType = type.GetElementType()!;
            // Read enumerates the new array with the same Indices call, so elements come back in
            // the order they were written.
            foreach (var index in array.Indices()) Write(buffer, elementType, array.GetValue(index));
        }
        else if (HasNullFlag(type))
        {
            // Any value other than 0 means present on the read side.
            buffer.WriteBytes([value is null ? (byte)0 : (byte)1]);
            if (value is not null) WriteBody(buffer, Nullable.GetUnderlyingType(type) ?? type, value);
        }
        else
        {
            WriteBody(buffer, type, value!);
        }
    }

    void WriteBody(IByteBuffer buffer, Type type, object value)
    {
        if (type.IsEnum)
        {
            // Converting to the underlying type lets WriteNumber's type switch match an enum
            // value.
            WriteNumber(buffer, Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
        }
        else if (type.IsPrimitive || type == typeof(decimal))
        {
            WriteNumber(buffer, value);
        }
        else
        {
            // A nested member goes back through Write, so its own null flag or length header comes
            // before its body.
            foreach (var member in Members(type)) Write(buffer, member.GetActualType(), member.GetValue(value));
        }
    }

    object? Read(IByteBuffer buffer, Type type)
    {
        if (type == typeof(string))
        {
            var length = (int)ReadNumber(buffer, typeof(int));
            // A negative length marks a null string; 0 gives an empty string.
            return length < 0 ? null : Encoding.UTF8.GetString(buffer.ReadBytes(length));
        }
        if (type.IsArray)
        {
            var lengths = new int[type.GetArrayRank()];
            for (var d = 0; d < lengths.Length; d++) lengths[d] = (int)ReadNumber(buffer, typeof(int));
            // Only the first length matters, because a null array is written as -1 followed by
            // zeros.
            if (lengths[0] < 0) return null;
            var elementType = type.GetElementType()!;
            var array = Array.CreateInstance(elementType, lengths);
            foreach (var index in array.Indices()) array.SetValue(Read(buffer, elementType), index);
            return array;
        }
        if (HasNullFlag(type))
        {
            // For Nullable<T> the body is read as T, and boxing a T is the same as boxing a
            // non-null T?.
            return buffer.ReadBytes(1)[0] == 0 ? null : ReadBody(buffer, Nullable.GetUnderlyingType(type) ?? type);
        }
        return ReadBody(buffer, type);
    }

    object ReadBody(IByteBuffer buffer, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.ToObject(type, ReadNumber(buffer, Enum.GetUnderlyingType(type)));
        }
        if (type.IsPrimitive || type == typeof(decimal))
        {
            return ReadNumber(buffer, type);
        }
        // Value types always have a default instance; a class without a public parameterless
        // constructor makes Activator throw before any member is read.
        var sample = Activator.CreateInstance(type)
            ?? throw new NotSupportedException($"{type} cannot be created.");
        // Members are filled in the same order WriteBody wrote them, each read through Read with
        // its own header rules.
        foreach (var member in Members(type)) member.SetValue(sample, Read(buffer, member.GetActualType()));
        return sample;
    }

    void WriteNumber(IByteBuffer buffer, object value)
    {
        if (value is decimal d)
        {
            // A decimal is written as the four Int32 parts from GetBits, each one swapped on its
            // own; ReadNumber puts them back together with new decimal(int[]).
            foreach (var part in decimal.GetBits(d)) WriteNumber(buffer, part);
            return;
        }
        byte[] bytes = value switch
        {
            bool b => [b ? (byte)1 : (byte)0],
            byte b => [b],
            sbyte s => [(byte)s],
            char c => BitConverter.GetBytes(c),
            short s => BitConverter.GetBytes(s),
            ushort s => BitConverter.GetBytes(s),
            int i => BitConverter.GetBytes(i),
            uint i => BitConverter.GetBytes(i),
            long l => BitConverter.GetBytes(l),
            ulong l => BitConverter.GetBytes(l),
            float f => BitConverter.GetBytes(f),
            double f => BitConverter.GetBytes(f),
            _ => throw new NotSupportedException($"{value.GetType()} cannot be encoded."),
        };
        // For example, the int 1 with littleEndian false on a little-endian machine is written as
        // 00 00 00 01.
        if (BitConverter.IsLittleEndian != littleEndian) Array.Reverse(bytes);
        buffer.WriteBytes(bytes);
    }

    object ReadNumber(IByteBuffer buffer, Type type)
    {
        if (type == typeof(decimal))
        {
            var parts = new int[4];
            for (var i = 0; i < parts.Length; i++) parts[i] = (int)ReadNumber(buffer, typeof(int));
            return new decimal(parts);
        }
        // The span points into the buffer's array, so the bytes are copied first and Array.Reverse
        // then leaves the buffer unchanged.
        var bytes = buffer.ReadBytes(PrimitiveSize(type)).ToArray();
        if (BitConverter.IsLittleEndian != littleEndian) Array.Reverse(bytes);
        return Type.GetTypeCode(type) switch
        {
            TypeCode.Boolean => bytes[0] != 0,
            TypeCode.Byte => bytes[0],
            TypeCode.SByte => (sbyte)bytes[0],
            TypeCode.Char => BitConverter.ToChar(bytes),
            TypeCode.Int16 => BitConverter.ToInt16(bytes),
            TypeCode.UInt16 => BitConverter.ToUInt16(bytes),
            TypeCode.Int32 => BitConverter.ToInt32(bytes),
            TypeCode.UInt32 => BitConverter.ToUInt32(bytes),
            TypeCode.Int64 => BitConverter.ToInt64(bytes),
            TypeCode.UInt64 => BitConverter.ToUInt64(bytes),
            TypeCode.Single => BitConverter.ToSingle(bytes),
            _ => BitConverter.ToDouble(bytes),
        };
    }
}

/// <summary>
/// Plays back the samples saved in a binary file, one after another.
/// </summary>
public class BinaryPlayerSchema(string path, Type? type, BinarySerializer? serializer) : IAsyncDisposable
{
    /// <summary>
    /// The stream opens when the object is built, so a missing file throws even if type or
    /// serializer is null.
    /// </summary>
    private readonly FileStream _stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);
    private IByteBuffer? _buffer;

    /// <summary>
    /// The next sample in the file, or null at its end or when no type or serializer is given.
    /// </summary>
    public async Task<object?> ReadAsync()
    {
        if (type is null || serializer is null) return null;
        if (_buffer is null)
        {
            // The whole file is read on the first call only; later calls decode from the same
            // buffer.
            var bytes = new byte[_stream.Length];
            await _stream.ReadExactlyAsync(bytes);
            _buffer = UnPooled.WrappedBuffer(bytes);
        }
        // Each call moves the reader index forward by one record; once nothing is readable, every
        // later call returns null.
        return _buffer.ReadableBytes > 0 ? serializer.Decode(type, _buffer) : null;
    }

    public ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        // The stream is the only resource held; the byte buffer lives only in memory.
        return _stream.DisposeAsync();
    }
}
