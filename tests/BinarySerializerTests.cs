/*
 * Encodes samples with BinarySerializer, writes them to a temporary file and reads them back
 * through BinaryPlayerSchema. It checks that the values come back equal and that a cut-short file
 * is refused.
 */
namespace ElviLor.Enc.Net.Tests;

public class BinarySerializerTests
{
    [Fact]
    public async Task SavedSampleLoadsBackEqual()
    {
        // Covers a negative number, int.MaxValue, a nullable value, a two-dimensional array,
        // non-ASCII text and a null array element.
        var sample = new Sample
        {
            Id = -7,
            Mode = Mode.Track,
            Heading = 270,
            Values = [1, int.MaxValue],
            Grid = new byte[,] { { 1, 2, 3 }, { 4, 5, 6 } },
            Inner = new Inner { Speed = 12.5, Name = "가속" },
            Items = [new Inner { Name = "a" }, null],
        };
        var serializer = new BinarySerializer(0, true);
        var path = Path.GetTempFileName();
        try
        {
            Assert.True(serializer.Encode(sample, out var bytes));
            await File.WriteAllBytesAsync(path, bytes);

            await using var player = new BinaryPlayerSchema(path, typeof(Sample), serializer);
            var loaded = await player.ReadAsync();

            // With strict set, a member present on only one side also fails the comparison.
            Assert.Equivalent(sample, loaded, strict: true);
            // The file holds only the one record, so the next read gives null.
            Assert.Null(await player.ReadAsync());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task TruncatedFileIsRefused()
    {
        var serializer = new BinarySerializer(0, false);
        var path = Path.GetTempFileName();
        try
        {
            Assert.True(serializer.Encode(new Sample { Values = [1, 2, 3] }, out var bytes));
            // Drops the last byte, so the reader runs out of data partway through the record and
            // must throw EndOfStreamException rather than return a sample.
            await File.WriteAllBytesAsync(path, bytes[..^1]);

            await using var player = new BinaryPlayerSchema(path, typeof(Sample), serializer);
            await Assert.ThrowsAsync<EndOfStreamException>(player.ReadAsync);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
