// Stand-in for the maker's presentation host framework: its JSON helpers, handing on to System.Text.Json.
using System.IO;
using System.Text.Json;

namespace ElviLor.Enc.Presentation.Utilities;

public static class Json
{
    public static Task<string> SerializeObjectAsync(object? value, JsonSerializerOptions? options = null)
        => Task.FromResult(JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), options));

    public static Task<object?> DeserializeObjectAsync(string value, Type? type, JsonSerializerOptions? options = null)
        => Task.FromResult(JsonSerializer.Deserialize(value, type ?? typeof(object), options));

    public static async Task<object?> LoadObjectAsync(string path, Type? type, JsonSerializerOptions? options = null)
    {
        await using var stream = File.OpenRead(path);
        return await JsonSerializer.DeserializeAsync(stream, type ?? typeof(object), options);
    }
}
