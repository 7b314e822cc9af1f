// Stand-in for Microsoft.Maui.Storage (Preferences, FileSystem) of .NET MAUI Essentials, which throws on plain net10.0.
// The app's folders lie under QUALAVO_APP_DATA (default ~/.qualavo-mobile); preferences are kept there as a JSON file.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage;

public static class FileSystem
{
    private static string Root => Environment.GetEnvironmentVariable("QUALAVO_APP_DATA") is { Length: > 0 } root
        ? root
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".qualavo-mobile");

    public static string AppDataDirectory => Folder("data");

    public static string CacheDirectory => Folder("cache");

    private static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
}

public static class Preferences
{
    private static readonly object Gate = new();

    private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

    public static string Get(string key, string defaultValue) => Read(key, defaultValue, v => v);

    public static int Get(string key, int defaultValue) => Read(key, defaultValue, v => int.Parse(v, CultureInfo.InvariantCulture));

    public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

    public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, v => DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture)));

    // As in MAUI, setting a null string removes the key.
    public static void Set(string key, string value) => Change(values => { if (value == null) values.Remove(key); else values[key] = value; });

    public static void Set(string key, int value) => Change(values => values[key] = value.ToString(CultureInfo.InvariantCulture));

    public static void Set(string key, bool value) => Change(values => values[key] = value.ToString());

    public static void Set(string key, DateTime value) => Change(values => values[key] = value.ToBinary().ToString(CultureInfo.InvariantCulture));

    public static void Remove(string key) => Change(values => values.Remove(key));

    public static void Clear() => Change(values => values.Clear());

    private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
    {
        lock (Gate)
        {
            return Load().TryGetValue(key, out var value) ? parse(value) : defaultValue;
        }
    }

    private static void Change(Action<Dictionary<string, string>> change)
    {
        lock (Gate)
        {
            var values = Load();
            change(values);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    private static Dictionary<string, string> Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new() : new();
}
