using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a fresh app, as a new process would: the program's static fields
/// go back to their defaults, its type initializers run again, and the Main scene is loaded, with
/// the shipped config changed where a test asks, the outside settings set before it loads (before),
/// and no prefs left from the last start unless kept.</summary>
static class App
{
    static readonly Type[] Types = typeof(Host).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
    public static List<string> Log = new();

    public static void Start(Action<JsonNode> config = null, Action before = null, bool keepPrefs = false)
    {
        if (!keepPrefs) File.Delete(Path.Combine(AppContext.BaseDirectory, "prefs.json"));
        foreach (var t in Types)
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        foreach (var t in Types)
            if (t.TypeInitializer != null) unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
        Log = new();
        Application.logMessageReceived += (message, _, _) => Log.Add(message);
        before?.Invoke();
        SceneManager.LoadScene("Main");
        if (config != null)
        {
            var node = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config.json")));
            config(node);
            ConfigJSONReader.Load(node.ToJsonString());
        }
        Host.Run(0.1f);
    }

    public static GameObject Find(string name) => GameObject.Find(name) ?? throw new Exception(name + " not found");

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    public static void Click(string name) => Find(name).GetComponent<Button>().OnPointerClick(new PointerEventData(null));

    public static bool Logged(string text) => Log.Any(l => l.Contains(text));

    /// <summary>Answers the parental gate rightly or wrongly.</summary>
    public static void Gate(bool right)
    {
        int[] sum = Text("Question").Split(" + ").Select(int.Parse).ToArray();
        for (int i = 0; ; i++)
            if ((Text("Answer" + i) == (sum[0] + sum[1]).ToString()) == right)
            {
                Click("Answer" + i);
                return;
            }
    }
}
