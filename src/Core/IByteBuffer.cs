using System.IO;

namespace ElviLor.Enc.Net.Core;

/// <summary>
/// A growable byte buffer with separate read and write positions.
/// </summary>
public interface IByteBuffer
{
    /// <summary>
    /// The bytes written and not yet read.
    /// </summary>
    int ReadableBytes { get; }

    void SetIndex(int readerIndex, int writerIndex);

    void WriteBytes(ReadOnlySpan<byte> bytes);

    /// <summary>
    /// Throws EndOfStreamException when fewer than length bytes are readable.
    /// </summary>
    ReadOnlySpan<byte> ReadBytes(int length);

    /// <summary>
    /// A copy of the readable bytes.
    /// </summary>
    byte[] ToArray();
}

/// <summary>
/// Byte buffers on plain arrays, not taken from a pool.
/// </summary>
public sealed class UnPooled : IByteBuffer
{
    private byte[] _array;
    private int _readerIndex;
    private int _writerIndex;

    private UnPooled(byte[] array, int writerIndex)
    {
        _array = array;
        _writerIndex = writerIndex;
    }

    public static IByteBuffer Empty { get; } = new UnPooled([], 0);

    public static IByteBuffer Buffer(int initialCapacity) => new UnPooled(new byte[initialCapacity], 0);

    /// <summary>
    /// A buffer whose readable bytes are the given array, without copying it.
    /// </summary>
    public static IByteBuffer WrappedBuffer(byte[] bytes) => new UnPooled(bytes, bytes.Length);

    public int ReadableBytes => _writerIndex - _readerIndex;

    public void SetIndex(int readerIndex, int writerIndex)
    {
        if (readerIndex < 0 || readerIndex > writerIndex || writerIndex > _array.Length)
            throw new ArgumentOutOfRangeException(nameof(readerIndex));
        _readerIndex = readerIndex;
        _writerIndex = writerIndex;
    }

    public void WriteBytes(ReadOnlySpan<byte> bytes)
    {
        if (_writerIndex + bytes.Length > _array.Length)
            Array.Resize(ref _array, Math.Max(_writerIndex + bytes.Length, _array.Length * 2));
        bytes.CopyTo(_array.AsSpan(_writerIndex));
        _writerIndex += bytes.Length;
    }

    public ReadOnlySpan<byte> ReadBytes(int length)
    {
        if (length > ReadableBytes) throw new EndOfStreamException();
        var span = _array.AsSpan(_readerIndex, length);
        _readerIndex += length;
        return span;
    }

    public byte[] ToArray() => _array[_readerIndex.._writerIndex];
}
