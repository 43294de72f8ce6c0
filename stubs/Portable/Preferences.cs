// Stand-in for MAUI Essentials' Preferences (Microsoft.Maui.Storage), whose package throws on plain
// net10.0: values kept as invariant strings in one JSON object file.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage;

public static class Preferences
{
    private static readonly object _lock = new();
    private static Dictionary<string, string> _values;
    private static string _storageFile = Path.Combine(Path.GetTempPath(), "persongenerator", "shared_prefs.json");

    /// <summary>Where the values are kept; setting it drops what was read from the old file.</summary>
    public static string StorageFile
    {
        get { lock (_lock) return _storageFile; }
        set { lock (_lock) { _storageFile = value; _values = null; } }
    }

    // Read once, lazily; called under the lock.
    private static Dictionary<string, string> Values
        => _values ??= File.Exists(_storageFile)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_storageFile)) ?? new()
            : new();

    private static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_storageFile))!);
        File.WriteAllText(_storageFile, JsonSerializer.Serialize(_values));
    }

    public static T Get<T>(string key, T defaultValue)
    {
        string text;
        lock (_lock)
        {
            if (!Values.TryGetValue(key, out text)) return defaultValue;
        }
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        object value = type == typeof(string) ? text
            : type == typeof(DateTime) ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            : type.IsEnum ? Enum.Parse(type, text)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return (T)value;
    }

    /// <summary>Stores the value (a null removes the key) and rewrites the file.</summary>
    public static void Set<T>(string key, T value)
    {
        if (value == null) { Remove(key); return; }
        var text = value is DateTime date ? date.ToString("O", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        lock (_lock)
        {
            Values[key] = text;
            Save();
        }
    }

    public static void Remove(string key)
    {
        lock (_lock)
        {
            if (Values.Remove(key)) Save();
        }
    }
}
