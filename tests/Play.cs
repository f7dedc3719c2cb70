/*
 * Gives every test the same start: cleared preferences, online reachability, a GameServer on a
 * free loopback port reading data.json, Config.api pointed at it, and scene 0 loaded and stepped
 * once. Helpers then drive that scene by scripted lines or elapsed time, or read its visible rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the server stand-in on its data file and the example's scene 0, and plays as the example does.
public abstract class Play
{
    protected Play()
    {
        PlayerPrefs.DeleteAll();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        int port = FreePort();
        new GameServer(port, Path.Combine(AppContext.BaseDirectory, "data.json"));
        Config.api = $"http://127.0.0.1:{port}/api/";
        Host.buildScene = Scenes.Build;
        Host.Load(0);
        Host.Frame();
    }

    protected static int FreePort()
    {
        // Port 0 lets the system pick a free port; the listener is stopped so the server can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Scenes.Act(line);
            // Settling after each line lets one action's effects land before the next runs.
            Host.Settle();
        }
    }

    protected static void LogIn() => Do("type Username alice", "type Password secret", "press Login");

    protected static void Frames(float seconds)
    {
        // A fractional quotient rounds up; at a deltaTime of 0.02, Frames(0.9) steps 45 frames.
        for (int i = 0; i < seconds / Time.deltaTime; i++) Host.Frame();
    }

    protected static GameObject[] Rows(GameObject container) =>
        container.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
}
