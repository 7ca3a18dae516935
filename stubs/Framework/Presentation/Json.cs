// Stand-in for the maker's presentation host framework: its JSON helpers, handing on to System.Text.Json.
using System.IO;
using System.Text.Json;

namespace ElviLor.Enc.Presentation.Utilities;

public static class Json
{
    public static async Task<string> SerializeObjectAsync(object? value, JsonSerializerOptions? options = null)
    {
        using var stream = new MemoryStream();
        await JsonSerializer.SerializeAsync(stream, value, value?.GetType() ?? typeof(object), options);
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }

    public static async Task<object?> DeserializeObjectAsync(string value, Type? type, JsonSerializerOptions? options = null)
    {
        using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value));
        return await JsonSerializer.DeserializeAsync(stream, type ?? typeof(object), options);
    }

    public static async Task<object?> LoadObjectAsync(string path, Type? type, JsonSerializerOptions? options = null)
    {
        await using var stream = File.OpenRead(path);
        return await JsonSerializer.DeserializeAsync(stream, type ?? typeof(object), options);
    }
}
