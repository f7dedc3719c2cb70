/*
 * Runs the login screen. Start forces 1920x1080 fullscreen and creates a device id the first time,
 * and each frame watches reachability to show the reconnect panel when the connection drops.
 * doLogin posts the trimmed credentials through Web.Login; on success it stores the token and
 * loads scene 1, otherwise it shows the server's message, and a failed request opens the reconnect
 * panel.
 */
using System;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    bool isInternet = true;
    public GameObject reConnectPanel;
    public InputField usernameInputField;
    public InputField passwordInputField;
    public AudioClip loginSound;
    public TextMeshProUGUI msg;


    public void Start()
    {
        Screen.SetResolution(1920, 1080, true);
        if (PlayerPrefs.GetString("deviceid") == "")
        {
            // A seconds-based value is stored once, so every later login sends the same deviceid
            // that Web.Login reads.
            PlayerPrefs.SetString("deviceid", ((System.DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds).ToString());
            PlayerPrefs.Save();
        }
    }
    public void Update()
    {
        CheckInternetConnection();
    }

    void CheckInternetConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // The flag makes the panel open once per outage instead of every frame; TryReconnect
            // clears it, so a continuing outage reopens the panel on the next frame.
            if (isInternet == true)
            {
                isInternet = false;
                reConnectPanel.SetActive(true);
            }
        }
    }

    public void TryReconnect()
    {
        isInternet = true;
        reConnectPanel.SetActive(false);
    }
    public void doLogin()
    {
        String username = usernameInputField.text.Trim();
        String password = passwordInputField.text.Trim();
        // Blank fields do nothing and show no message.
        if (!username.Equals("") && !password.Equals(""))
        {
            Web w = new Web();
            StartCoroutine(w.Login(username, password, (UnityWebRequest www) =>
            {
                if (www.isNetworkError || www.responseCode != 200)
                {
                    if (Config.debug)
                    {
                        Debug.Log(www.responseCode);
                        Debug.Log(www.downloadHandler.text);
                    }
                    reConnectPanel.SetActive(true);
                    return;
                }

                if (Config.debug)
                {
                    Debug.Log(www.downloadHandler.text);
                }
                JSONNode output = JSON.Parse(www.downloadHandler.text);
                if (output["error"] == false)
                {
                    // The token is saved before the scene loads because the Web calls there read
                    // it from PlayerPrefs.
                    PlayerPrefs.SetString("token", output["token"]);
                    PlayerPrefs.Save();
                    SceneManager.LoadScene(1);
                }
                else
                {
                    msg.text = output["message"];
                }
            }));
        }
    }
    public void Quit()
    {
        Application.Quit();
    }
}
