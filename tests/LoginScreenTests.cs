/*
 * Drives the login scene that Play loads fresh for each test and checks what it shows and keeps:
 * screen settings, the stored device id, reconnect handling, pointer feedback, camera sizing, the
 * timing of fades and sounds, and the JSON helpers. Tests either step frames directly through Host
 * or send scripted actions through Do. They then read scene objects, PlayerPrefs or captured
 * console output.
 */
using System;
using System.IO;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LoginScreenTests : Play
{
    [Fact]
    public void StartAsksForFullHdAndKeepsOneDeviceId()
    {
        // Play's constructor already ran the first frame of scene 0, so the 1920x1080 fullscreen
        // request must have been made by then.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        string id = PlayerPrefs.GetString("deviceid");
        // The id must exist after the first start, and loading scene 0 again must reuse it rather
        // than make a new one.
        Assert.NotEqual("", id);
        Host.Load(0);
        Host.Frame();
        Assert.Equal(id, PlayerPrefs.GetString("deviceid"));
    }

    [Fact]
    public void ReconnectPanelShowsOnceOfflineAndTryReconnectHidesIt()
    {
        var panel = Scenes.login.reConnectPanel;
        // Reachability is switched while frames run, so the panel has to follow the change with no
        // user action.
        Application.internetReachability = NetworkReachability.NotReachable;
        Host.Frame();
        Assert.True(panel.activeSelf);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Do("press Reconnect");
        Assert.False(panel.activeSelf);
        Application.internetReachability = NetworkReachability.NotReachable;
        Host.Frame();
        Assert.True(panel.activeSelf);
        // Hiding the panel by hand while still offline and then running a frame checks that it
        // opens once per loss of connection and is not forced back every frame.
        panel.SetActive(false);
        Host.Frame();
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed before asserting, so a failure does not leave it attached for
        // later tests.
        Application.quitting += onQuit;
        Do("press Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void JsonHelperKeepsEveryPublicField()
    {
        // Each literal lists every public field of its type, so a dropped or renamed field would
        // change the text written back.
        RoundTrip<Transfers>("[{\"id\":3,\"fromUserId\":\"a\",\"toUserId\":\"b\",\"points\":50,\"transferredAt\":\"t1\",\"acceptedRejectedAt\":\"t2\",\"status\":\"done\"}]");
        RoundTrip<Player>("[{\"userId\":\"alice\",\"balance\":100.5},{\"userId\":\"bob\",\"balance\":0}]");
        RoundTrip<Login>("[{\"error\":true,\"message\":\"m\",\"token\":\"t\"}]");
        RoundTrip<Error>("[{\"message\":\"e\"}]");
    }

    /// <summary>
    /// The parsed array must come back wrapped in an object under "array", for example the Error
    /// case returns {"array":[{"message":"e"}]}.
    /// </summary>
    static void RoundTrip<T>(string array) =>
        Assert.Equal("{\"array\":" + array + "}", JsonHelper.arrayToJson(JsonHelper.getJsonArray<T>(array)));

    [Fact]
    public void AsStringArrayGivesEachElementsJsonInOrder() =>
        Assert.Equal(new[] { "12", "\"a\"", "{\"b\":[1,2]}" }, InfoPanelController.AsStringArray(JSON.Parse("[12,\"a\",{\"b\":[1,2]}]").AsArray));

    [Fact]
    public void LogoFadesOutAndInEachHalfSecond()
    {
        var image = Scenes.Find("Logo").GetComponent<Image>();
        var alphas = new float[50];
        for (int i = 0; i < alphas.Length; i++)
        {
            Host.Frame();
            alphas[i] = image.color.a;
        }
        // Index 23 near transparent and index 48 opaque again mean one fade out and back in spans
        // about 48 frames; all alphas go into the failure message to show the curve.
        Assert.True(alphas[0] > 0.9f && alphas[23] < 0.1f && alphas[48] > 0.9f, string.Join(" ", alphas));
    }

    [Fact]
    public void PointerHandlersFollowThePointer()
    {
        var remember = Scenes.Find("Remember");
        ExecuteEvents.Execute<IPointerEnterHandler>(remember, h => h.OnPointerEnter(new PointerEventData()));
        Assert.Equal(Color.yellow, remember.GetComponent<TextMeshProUGUI>().color);
        ExecuteEvents.Execute<IPointerExitHandler>(remember, h => h.OnPointerExit(new PointerEventData()));
        Assert.Equal(Color.white, remember.GetComponent<TextMeshProUGUI>().color);

        var button = Scenes.Find("Login").transform;
        ExecuteEvents.Execute<IPointerDownHandler>(button.gameObject, h => h.OnPointerDown(new PointerEventData()));
        Assert.Equal(new Vector3(0.9f, 0.9f, 1), button.localScale);
        ExecuteEvents.Execute<IPointerUpHandler>(button.gameObject, h => h.OnPointerUp(new PointerEventData()));
        Assert.Equal(new Vector3(1, 1, 1), button.localScale);

        // The row is built outside any scene, so TableRowOver is checked on a bare Image.
        var row = new GameObject("Row", typeof(Image), typeof(TableRowOver));
        ExecuteEvents.Execute<IPointerEnterHandler>(row, h => h.OnPointerEnter(new PointerEventData()));
        Assert.Equal(Color.yellow, row.GetComponent<Image>().color);
        ExecuteEvents.Execute<IPointerExitHandler>(row, h => h.OnPointerExit(new PointerEventData()));
        Assert.Equal(Color.white, row.GetComponent<Image>().color);
    }

    [Fact]
    public void CameraFitsTheScreenEveryFrame()
    {
        Host.Frame();
        // The expected size is 3.2 times height over width: 1080/1920 gives 1.8 and 1024/1280
        // gives 2.56, each compared to three decimals.
        Assert.Equal(1.8f, Camera.main.orthographicSize, 3);
        Screen.SetResolution(1280, 1024, false);
        Host.Frame();
        Assert.Equal(2.56f, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void SoundCallsBackAfterTheClip()
    {
        bool done = false;
        Scenes.login.StartCoroutine(new Sound().PlaySound(Scenes.login.loginSound, () => done = true));
        // The two steps bracket the callback: it must not fire within about 0.9 s and must have
        // fired by about 1.1 s.
        Frames(0.9f);
        Assert.False(done);
        Frames(0.2f);
        Assert.True(done);
    }

    [Fact]
    public void PrintLogWritesOnlyInDebug()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Output is captured, then restored and debug reset before asserting, so later tests see
        // the normal console and setting even when this one fails.
        Console.SetOut(output);
        Config.printLog("hidden");
        Config.debug = true;
        Config.printLog("shown");
        Config.debug = false;
        Console.SetOut(console);
        // Only the line written while debug is true may appear, ended by the platform newline.
        Assert.Equal("shown" + Environment.NewLine, output.ToString());
    }
}
