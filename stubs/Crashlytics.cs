// Stand-in for the Crashlytics crash reporter (Fabric.Crashlytics): writes each report to the log.
using System.Diagnostics;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, StackTrace stackTrace) =>
            UnityEngine.Debug.LogError("Crashlytics: " + name + ": " + reason);
    }
}
