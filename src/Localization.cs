using System.Collections.Generic;

/// <summary>
/// The game's texts by key.
/// </summary>
public static class Localization
{
    static Dictionary<string, string> m_texts = new Dictionary<string, string>();

    public static void Load(string serialized)
    {
        m_texts = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(serialized);
    }

    /// <summary>The text, or the key itself where the texts lack it.</summary>
    public static string GetText(string key)
    {
        string text;
        return m_texts.TryGetValue(key, out text) ? text : key;
    }

    public static bool HasText(string key)
    {
        return m_texts.ContainsKey(key);
    }
}
