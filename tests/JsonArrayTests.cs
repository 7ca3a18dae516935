/*
 * Checks that NumericArrayConverterFactory writes numeric arrays, nullable ones included, as JSON
 * arrays of numbers and reads them back unchanged. It also checks that the converter refuses input
 * that is not an array of values fitting the element type.
 */
using System.Text.Json;

namespace ElviLor.Enc.Net.Tests;

public class JsonArrayTests
{
    static readonly JsonSerializerOptions options = new() { Converters = { new NumericArrayConverterFactory() } };

    [Fact]
    public void NumericArraysRoundTripAsArraysOfNumbers()
    {
        Assert.Equal("[1,-2,3]", JsonSerializer.Serialize(new[] { 1, -2, 3 }, options));
        // System.Text.Json on its own writes a byte[] as a Base64 string, so this line checks that
        // the converter takes over.
        Assert.Equal("[0,255]", JsonSerializer.Serialize(new byte[] { 0, 255 }, options));
        Assert.Equal([1, -2, 3], JsonSerializer.Deserialize<int[]>("[1,-2,3]", options)!);
        Assert.Equal([0, 255], JsonSerializer.Deserialize<byte[]>("[0,255]", options)!);

        // These values have no short exact decimal form, so they test that doubles and floats
        // survive the text round trip bit for bit.
        double[] doubles = [0.1 + 0.2, 1 / 3.0];
        float[] floats = [1 / 3f];
        Assert.Equal(doubles, JsonSerializer.Deserialize<double[]>(JsonSerializer.Serialize(doubles, options), options)!);
        Assert.Equal(floats, JsonSerializer.Deserialize<float[]>(JsonSerializer.Serialize(floats, options), options)!);
        Assert.Equal("[1,null]", JsonSerializer.Serialize(new int?[] { 1, null }, options));
        Assert.Equal([1, null], JsonSerializer.Deserialize<int?[]>("[1,null]", options)!);
    }

    /// <summary>
    /// 300 overflows a byte, null has no place in a non-nullable byte array, and 5 is not an array.
    /// </summary>
    [Theory]
    [InlineData("[1,300]")]
    [InlineData("[1,null]")]
    [InlineData("5")]
    public void AnythingButAnArrayOfFittingNumbersIsRefused(string json)
    {
        Assert.ThrowsAny<Exception>(() => JsonSerializer.Deserialize<byte[]>(json, options));
    }
}
