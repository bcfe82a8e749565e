// Stand-in for the Bugly crash-reporting SDK: the calls the game makes, with reports written to the log.
using System;
using UnityEngine;

public static class BuglyAgent
{
    static bool s_bDebugMode;

    public static void ConfigDebugMode(bool enable)
    {
        s_bDebugMode = enable;
    }

    public static void InitWithAppId(string appId)
    {
        if (s_bDebugMode)
        {
            Debug.Log("Bugly stand-in: app id " + appId);
        }
    }

    public static void EnableExceptionHandler()
    {
    }

    public static void ReportException(Exception e, string message)
    {
        Debug.LogError("Bugly report " + message + ": " + e);
    }
}
