using System.Text.Json;

namespace ElviLor.Enc.Net.Tests;

public class JsonArrayTests
{
    static readonly JsonSerializerOptions options = new() { Converters = { new NumericArrayConverterFactory() } };

    [Fact]
    public void NumericArraysRoundTripAsArraysOfNumbers()
    {
        Assert.Equal("[1,-2,3]", JsonSerializer.Serialize(new[] { 1, -2, 3 }, options));
        Assert.Equal("[0,255]", JsonSerializer.Serialize(new byte[] { 0, 255 }, options));
        Assert.Equal([1, -2, 3], JsonSerializer.Deserialize<int[]>("[1,-2,3]", options)!);
        Assert.Equal([0, 255], JsonSerializer.Deserialize<byte[]>("[0,255]", options)!);
    }

    [Theory]
    [InlineData("[1,300]")]
    [InlineData("[1,null]")]
    [InlineData("5")]
    public void AnythingButAnArrayOfFittingNumbersIsRefused(string json)
    {
        Assert.ThrowsAny<Exception>(() => JsonSerializer.Deserialize<byte[]>(json, options));
    }
}
