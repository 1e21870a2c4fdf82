// Stand-in for the engine's scenes and prefabs: each layout builds the object tree that the code
// expects, with the serialized fields wired as the editor would, under the name the code loads it by.
using System;
using UnityEngine;

static partial class Layouts
{
    internal static Func<GameObject> Get(string name)
    {
        switch (name)
        {
            default: return null;
        }
    }
}
