/*
 * Wraps each server endpoint in a coroutine that builds a form, posts it to Config.api plus the
 * endpoint name, hands the finished request to the callback and then disposes it. Callers start
 * these with StartCoroutine and read status and body inside the callback. Most calls send the
 * token that LoginController saved in PlayerPrefs. Date-range history and per-date results use
 * requestTimeoutExtended; the rest use requestTimeout. Nothing here checks the outcome; callers
 * decide what an error means.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class Web
{
    /// <summary>
    /// Also sends the stored deviceid and a fixed Player user type alongside the credentials.
    /// </summary>
    public IEnumerator Login(string username, string password, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("deviceid", PlayerPrefs.GetString("deviceid"));
        form.AddField("user_type", "Player");

        // Debug logging prints the username and device id but not the password.
        if (Config.debug)
        {
            Debug.Log(username);
            Debug.Log(PlayerPrefs.GetString("deviceid"));
            Debug.Log("Player");
        }

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "login", form);
        www.timeout = Config.requestTimeout;
        // Send yields until the request completes or the timeout elapses; a timeout reaches the
        // callback as an error on the request.
        yield return www.Send();

        callback(www);
        // Disposal follows the callback, so the callback must finish reading the response before
        // it returns.
        www.Dispose();
    }

    /// <summary>
    /// Posts the old and new passwords with the saved token.
    /// </summary>
    public IEnumerator UpdatePassword(string oPass, string nPass, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("opass", oPass);
        form.AddField("npass", nPass);
        form.AddField("token", token);

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "update-password", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// Posts only the token to the dashboard endpoint.
    /// </summary>
    public IEnumerator GetPanel(System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("token", token);

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "dashboard", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }


    /// <summary>
    /// Sends the same request as resultUpdate: the token to the winning-numbers endpoint.
    /// </summary>
    public IEnumerator ResultUpdate(System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("token", token);

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "winning-numbers", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    public IEnumerator Bet(String data, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("token", token);
        form.AddField("printdata", data);

        // This URL log runs even when debug is off.
        Debug.Log(Config.api + "print-ticket");
        UnityWebRequest www = UnityWebRequest.Post(Config.api + "print-ticket", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// The server field is named barcode; InfoPanelController passes a ticket's txnId here.
    /// </summary>
    public IEnumerator Claim(String barcode, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        if (Config.debug)
        {
            Debug.Log("barcode: " + barcode);
        }
        form.AddField("barcode", barcode);
        form.AddField("token", token);

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "claim-ticket", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// Expects from and to as yyyy-MM-dd, as InfoPanelController formats them, and waits up to
    /// requestTimeoutExtended seconds.
    /// </summary>
    public IEnumerator gameHistory(String from, String to, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        Config.printLog("from: " + from);
        Config.printLog("to: " + to);

        form.AddField("token", token);
        form.AddField("from", from);
        form.AddField("to", to);

        Config.printLog(Config.api + "game-history");
        UnityWebRequest www = UnityWebRequest.Post(Config.api + "game-history", form);
        www.timeout = Config.requestTimeoutExtended;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// Takes one yyyy-MM-dd date and also uses the extended timeout.
    /// </summary>
    public IEnumerator result(String date, System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        Config.printLog("date: " + date);

        form.AddField("token", token);
        form.AddField("date", date);

        Config.printLog(Config.api + "result-by-date");
        UnityWebRequest www = UnityWebRequest.Post(Config.api + "result-by-date", form);
        www.timeout = Config.requestTimeoutExtended;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    public IEnumerator resultUpdate(System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("token", token);

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "winning-numbers", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// Sends an empty form with no token, so it can run before login.
    /// </summary>
    public IEnumerator CheckUpdate(System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(Config.api + "version", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }

    /// <summary>
    /// Posts only the token; no ticket identifier is included.
    /// </summary>
    public IEnumerator CancelTicket(System.Action<UnityWebRequest> callback)
    {
        WWWForm form = new WWWForm();
        string token = PlayerPrefs.GetString("token");
        form.AddField("token", token);

        Debug.Log(Config.api + "cancel-ticket");
        UnityWebRequest www = UnityWebRequest.Post(Config.api + "cancel-ticket", form);
        www.timeout = Config.requestTimeout;
        yield return www.Send();

        callback(www);
        www.Dispose();
    }
}
