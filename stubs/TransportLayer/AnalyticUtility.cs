// Stand-in for the transport layer's analytics helper: logs each event instead of sending it.
using DalraVo.TransportLayer;
using UnityEngine;

public static class AnalyticUtility
{
    public static void SendEvent(string eventName, AnalyticPlatform platform)
    {
        Debug.Log("Analytics: " + eventName + " (" + platform + ")");
    }

    public static void SendEvent(string eventName, AnalyticPlatform[] platforms)
    {
        Debug.Log("Analytics: " + eventName + " (" + string.Join(", ", platforms) + ")");
    }

    public static void LogUI_ButtonEvent(string screen, string button, string detail)
    {
        Debug.Log("Analytics: button " + screen + "/" + button + (string.IsNullOrEmpty(detail) ? "" : "/" + detail));
    }

    public static void LogUI_PopupEvent(string popup, string state)
    {
        Debug.Log("Analytics: popup " + popup + "/" + state);
    }
}
