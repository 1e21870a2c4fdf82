// Stand-in for the JSON helper class the scripts use (serialized text, fields, typed getters), with
// the parsing handed on to System.Text.Json. A missing key gives an empty JSON, 0, false or "".
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSON
{
    string m_serialized = "";
    Dictionary<string, JsonElement> m_fields = new Dictionary<string, JsonElement>();

    public Dictionary<string, JsonElement> fields => m_fields;

    public string serialized
    {
        get => m_serialized;
        set
        {
            m_serialized = value ?? "";
            m_fields = new Dictionary<string, JsonElement>();
            try
            {
                JsonElement root = JsonDocument.Parse(m_serialized).RootElement;
                if (root.ValueKind == JsonValueKind.Object)
                    foreach (var p in root.EnumerateObject()) m_fields[p.Name] = p.Value;
            }
            catch (JsonException) { }
        }
    }

    public JSON ToJSON(string key) => From(m_fields.TryGetValue(key, out var e) ? e.GetRawText() : "");
    public string ToString(string key) => !m_fields.TryGetValue(key, out var e) ? "" : e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
    public int ToInt(string key) => (int)ToFloat(key);
    public float ToFloat(string key) => m_fields.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0;
    public bool ToBoolean(string key) => m_fields.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.True;

    public T[] ToArray<T>(string key)
    {
        if (!m_fields.TryGetValue(key, out var e) || e.ValueKind != JsonValueKind.Array) return new T[0];
        return e.EnumerateArray().Select(i => typeof(T) == typeof(JSON) ? (T)(object)From(i.GetRawText()) : i.Deserialize<T>()).ToArray();
    }

    static JSON From(string text) => new JSON { serialized = text };
}
