/*
 * Global settings read statically everywhere: server addresses, a debug switch, request timeouts
 * and a retry count, plus a logger that prints only in debug mode.
 */
using System;
using UnityEngine;

public class Config
{
    public static String webUrl = "https://game-portal.example";
    public static String windowsUrl = "https://game-portal.example/downloads/game-client.exe";
    public static String androidUrl = "https://game-portal.example/downloads/game-client.apk";
    public static String api = "https://game-portal.example/api/";
    public static Boolean debug = false;
    /// <summary>
    /// Timeouts are in seconds, as assigned to UnityWebRequest.timeout.
    /// </summary>
    public static int requestTimeout = 4;
    public static int requestTimeoutExtended = 60;
    public static int maxRetry = 2;

    public static void printLog(object value)
    {
        if (Config.debug)
        {
            Debug.Log(value);
        }
    }
}
