using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a fresh app, as a new process would: the program's static fields
/// go back to their defaults, its type initializers run again, and the Main scene is loaded.</summary>
static class App
{
    static readonly Type[] Types = typeof(Host).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
    public static List<string> Log = new();

    public static void Start(string scene = "Main")
    {
        foreach (var t in Types)
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        foreach (var t in Types)
            if (t.TypeInitializer != null) unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
        Log = new();
        Application.logMessageReceived += (message, _, _) => Log.Add(message);
        SceneManager.LoadScene(scene);
        Host.Run(0.1f);
    }

    public static GameObject Find(string name) => GameObject.Find(name) ?? throw new Exception(name + " not found");

    public static void Click(string name) => Find(name).GetComponent<Button>().OnPointerClick(new PointerEventData(null));

    public static bool Logged(string text) => Log.Any(l => l.Contains(text));
}
