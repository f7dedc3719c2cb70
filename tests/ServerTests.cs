/*
 * Logs in and calls the web layer against the GameServer that Play starts. It checks the stored
 * token and scene change on success, the server's message on refusal, and the reconnect panel on
 * an address nothing listens on. It also checks the body that each Web call hands to its callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class ServerTests : Play
{
    [Fact]
    public void AcceptedLoginKeepsTheTokenAndLoadsTheGameScreen()
    {
        LogIn();
        // A stored token and an Info object in the scene together show the login was accepted.
        Assert.NotEqual("", PlayerPrefs.GetString("token"));
        Assert.NotNull(Scenes.Find("Info"));
    }

    [Fact]
    public void RefusedLoginShowsTheServersMessage()
    {
        Do("type Username alice", "type Password wrong", "press Login");
        Assert.Equal("Invalid username or password.", Scenes.login.msg.text);
        Assert.Equal("", PlayerPrefs.GetString("token"));
    }

    [Fact]
    public void EmptyFieldSendsNothingAndAnUnreachableServerShowsReconnect()
    {
        // Nothing is started on this newly found port, so requests sent to it fail to connect.
        Config.api = $"http://127.0.0.1:{FreePort()}/api/";
        Do("type Username alice", "press Login");
        // With the password still empty no request is sent, so nothing can fail and open the
        // panel.
        Assert.False(Scenes.login.reConnectPanel.activeSelf);
        Do("type Password secret", "press Login");
        Assert.True(Scenes.login.reConnectPanel.activeSelf);
    }

    [Fact]
    public void WebCallsPostTheirFieldsAndHandTheAnswerOn()
    {
        LogIn();
        var web = new Web();
        string Call(Func<Action<UnityWebRequest>, IEnumerator> call)
        {
            string answer = null;
            // Each call runs as a coroutine on the info scene, and its callback keeps the response
            // body; Settle lets it finish before the body is returned.
            Scenes.info.StartCoroutine(call(www => answer = www.downloadHandler.text));
            Host.Settle();
            return answer;
        }
        Assert.Contains("\"error\":true", Call(callback => web.UpdatePassword("wrong", "new", callback)));
        // The calls depend on their order: the password becomes "new", which the next login uses,
        // and the bet placed below is the one cancelled and then listed in today's history.
        Assert.Contains("\"error\":false", Call(callback => web.UpdatePassword("secret", "new", callback)));
        Assert.Contains("\"token\"", Call(callback => web.Login("alice", "new", callback)));
        Assert.Contains("\"balance\":100.5", Call(web.GetPanel));
        Assert.Contains("8001", Call(web.ResultUpdate));
        Assert.Contains("8001", Call(web.resultUpdate));
        Assert.Contains("\"transaction_id\":\"P1005\"", Call(callback => web.Bet("7x2", callback)));
        Assert.Contains("\"error\":false", Call(web.CancelTicket));
        // Both ends of the history range are today's local date in yyyy-MM-dd form.
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        Assert.Contains("\"type\":\"Already Canceled\",\"printdata\":\"7x2\"", Call(callback => web.gameHistory(today, today, callback)));
        Assert.Contains("\"version\":\"1.0.0\"", Call(web.CheckUpdate));
    }
}
