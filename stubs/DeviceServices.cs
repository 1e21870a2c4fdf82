// Stand-ins for the device services: the share sheet, the UXCam session recorder, the push
// permission request and the analytics service. Each writes what it was asked to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SocialShare
{
    public static void ShareOnOther(string text) => Debug.Log("Share sheet: " + text);
}

public static class UXCam
{
    public static void OccludeSensitiveScreen(bool occlude) => Debug.Log("UXCam occludes the screen: " + occlude);
}

public static class PushNotifications
{
    public static void RequestPermission() => Debug.Log("Push permission requested");
}

public static class AnalyticsService
{
    public static void LogEvent(string name, Dictionary<string, object> parameters) =>
        Debug.Log("Analytics " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
}
