// The start: does the engine's part. It builds in code the objects that scene 0 (login) and scene 1 (game screen)
// hold, wired as the scenes wire them, runs the frames, and turns each line typed on standard input into what a
// player does, printing after it what the screen shows. The server is the one that GAME_API points at.
// The lines it takes are listed in the README.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the objects of the scene built last; Build replaces them on every scene load, so a
/// reference kept from before a load points at objects that load destroyed.
/// </summary>
public static class Scenes
{
    public static GameObject canvas;
    /// <summary>
    /// login is set only when scene 0 is built and info only when another scene is, so the field
    /// for the scene not shown keeps its last value.
    /// </summary>
    public static LoginController login;
    public static InfoPanelController info;

    public static void Main()
    {
        // GAME_API, when set, replaces the server address that Config.api starts with.
        Config.api = Environment.GetEnvironmentVariable("GAME_API") ?? Config.api;
        bool quit = false;
        // The input loop ends once anything raises Application.quitting, even with lines left to
        // read.
        Application.quitting += () => quit = true;
        Host.buildScene = Build;
        Host.Load(0);
        // Runs frames until the scene's Start methods and first requests are done, so the first
        // print shows the screen as loaded.
        Host.Settle();
        Print(canvas.transform);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Act(line);
            // Runs frames until any request or scene load that the action started has finished, so
            // the print below shows its outcome.
            Host.Settle();
            Console.WriteLine("> " + line);
            Print(canvas.transform);
        }
    }

    public static void Build(int scene)
    {
        // Must come first: Add is given it here, and Panel parents to this static field, so it has
        // to hold the new scene's canvas before any Panel call.
        canvas = new GameObject("Canvas");
        Add(canvas, "Main Camera", typeof(Camera), typeof(ViewportHandler));
        if (scene == 0)
        {
            Add(canvas, "Logo", typeof(Image), typeof(Blinker));
            login = Add(canvas, "LoginController", typeof(LoginController)).GetComponent<LoginController>();
            login.usernameInputField = Add(canvas, "Username", typeof(InputField)).GetComponent<InputField>();
            login.passwordInputField = Add(canvas, "Password", typeof(InputField)).GetComponent<InputField>();
            login.msg = Add(canvas, "Message", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            login.loginSound = new AudioClip { name = "login", length = 1 };
            var remember = Add(canvas, "Remember", typeof(TextMeshProUGUI), typeof(RememberPasswordText));
            remember.GetComponent<RememberPasswordText>().rememberPasswordText = remember.GetComponent<TextMeshProUGUI>();
            remember.GetComponent<TextMeshProUGUI>().text = "Remember password";
            Button(canvas, "Login", login.doLogin).AddComponent<ScaleObject>();
            Button(canvas, "Quit", login.Quit);
            login.reConnectPanel = Panel("No connection.", "Reconnect", login.TryReconnect);
            return;
        }
        info = Add(canvas, "Info", typeof(InfoPanelController)).GetComponent<InfoPanelController>();
        info.balanceText = Add(canvas, "Balance", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Button(canvas, "Result", () => info.openTab("Result"));
        Button(canvas, "History", () => info.openTab("Game History"));

        info.resultPanel = Add(canvas, "ResultPanel");
        info.resultDate = Add(info.resultPanel, "ResultDate", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        info.resultContainer = Add(info.resultPanel, "Results");
        // A result row: child 0 holds the Time text and child 1 a Grid of 10 lines of 10 cells,
        // each cell holding a Numbers text, 100 in all.
        info.resultTemplate = Row(info.resultContainer, "Time");
        var grid = Add(info.resultTemplate, "Grid");
        for (int j = 0; j < 10; j++)
        {
            var gridLine = Add(grid, "Line");
            for (int k = 0; k < 10; k++) Add(Add(gridLine, "Cell"), "Numbers", typeof(Text));
        }

        info.gameHistoryPanel = Add(canvas, "HistoryPanel");
        info.fetchHistoryFromDate = Add(info.gameHistoryPanel, "From", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        info.fetchHistoryToDate = Add(info.gameHistoryPanel, "To", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Button(info.gameHistoryPanel, "Refresh", info.refresh);
        info.fetchHistoryContainer = Add(info.gameHistoryPanel, "Tickets");
        // A ticket row prints six values for its seven cells, because RowText skips the Details
        // cell, which has no text.
        info.fetchHistoryTemplate = Row(info.fetchHistoryContainer, "Ticket", "Amount", "Win", "Details", "Date", "PlayDate", "Status");

        info.detailsPanel = Add(canvas, "DetailsPanel");
        info.detailsContainer = Add(info.detailsPanel, "Digits");
        info.detailsTemplate = Row(info.detailsContainer, "Digit", "Quantity");
        // Only the details template starts hidden; the result and history templates stay shown
        // here.
        info.detailsTemplate.SetActive(false);
        Button(info.detailsPanel, "Close", info.closeDetailsPanel);

        // Built with no action, because closeInfoPopup must be given this panel, which exists only
        // once Panel returns; the OK listener is added two lines below.
        info.messagePanel = Panel("", "OK", null);
        info.messageText = info.messagePanel.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        info.messagePanel.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => info.closeInfoPopup(info.messagePanel));
        info.reConnectPanel = Panel("Session lost.", "Reconnect", info.TryReconnect);
        foreach (var panel in new[] { info.resultPanel, info.gameHistoryPanel, info.detailsPanel }) panel.SetActive(false);
    }

    static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject Button(GameObject parent, string name, Action onClick)
    {
        var button = Add(parent, name, typeof(Button));
        // A null action adds no listener, so the caller can add one once the objects it needs
        // exist.
        if (onClick != null) button.GetComponent<Button>().onClick.AddListener(onClick);
        return button;
    }

    // A row template: a cell a column, each holding a text, or a button ("Details") or both ("Status").
    static GameObject Row(GameObject container, params string[] cells)
    {
        var row = Add(container, "Row", typeof(Image));
        foreach (var cell in cells)
        {
            var types = cell == "Details" ? new[] { typeof(Button) } : cell == "Status" ? new[] { typeof(TextMeshProUGUI), typeof(Button) } : new[] { typeof(TextMeshProUGUI) };
            Add(Add(row, "Cell"), cell, types);
        }
        return row;
    }

    static GameObject Panel(string text, string button, Action onClick)
    {
        // Named after its button, so both scenes' reconnect popups are found as ReconnectPanel and
        // the message popup as OKPanel; child 0 is the text and child 1 the button.
        var panel = Add(canvas, button + "Panel");
        Add(panel, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = text;
        Button(panel, button, onClick);
        panel.SetActive(false);
        return panel;
    }

    // The objects under t in order; hidden ones too where asked, as a player may fill in a field before showing it.
    public static IEnumerable<GameObject> Under(Transform t, bool hidden = false)
    {
        // Objects come parent first, then each child's subtree in order; a hidden object cuts off
        // its whole subtree unless hidden is set.
        if (!hidden && !t.gameObject.activeSelf) yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
            foreach (var g in Under(child, hidden)) yield return g;
    }

    /// <summary>
    /// n counts matches from 1 in walk order; fewer than n matches, or n below 1, gives null.
    /// Example: with three shown Details buttons, n = 3 picks the last.
    /// </summary>
    public static GameObject Find(string name, int n = 1, bool hidden = false) => Under(canvas.transform, hidden).Where(g => g.name == name).ElementAtOrDefault(n - 1);

    public static string Text(GameObject g) =>
        g.GetComponent<TextMeshProUGUI>()?.text ?? g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text ?? "";

    /// <summary>
    /// Empty texts are dropped, so cells without text leave no gap between the separators; hidden
    /// cells are skipped too.
    /// </summary>
    public static string RowText(GameObject row) => string.Join(" | ", Under(row.transform).Select(Text).Where(s => s != ""));

    public static void Act(string line)
    {
        // Splits into at most three parts, so the text after the name may hold spaces: "type Name
        // a b" sets "a b".
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        bool press = words.FirstOrDefault() == "press";
        // A press looks only among shown objects and reads its third word as the match number, so
        // that word must parse as an int; any other verb also finds hidden objects and always
        // takes the first match.
        var target = words.Length < 2 ? null : Find(words[1], press && words.Length > 2 ? int.Parse(words[2]) : 1, !press);
        string text = words.Length > 2 ? words[2] : "";
        // A line of fewer than two words, or one naming nothing, is reported and ignored; a
        // pressed object without a Button does nothing; another verb fills an InputField if there
        // is one, else the TextMeshProUGUI.
        if (target == null) Console.WriteLine("nothing to do: " + line);
        else if (press) target.GetComponent<Button>()?.onClick.Invoke();
        else if (target.GetComponent<InputField>() is InputField field) field.text = text;
        else target.GetComponent<TextMeshProUGUI>().text = text;
    }

    // What the screen shows: the text of each shown object, a row of a table on one line.
    static void Print(Transform t)
    {
        var g = t.gameObject;
        if (!g.activeSelf) return;
        // A Row prints as one line, and its cells are not visited again.
        if (g.name == "Row")
        {
            Console.WriteLine("  row: " + RowText(g));
            return;
        }
        string text = Text(g);
        if (text != "") Console.WriteLine($"{g.name}: {text}");
        foreach (Transform child in t) Print(child);
    }
}
