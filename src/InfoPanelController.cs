/*
 * Shows a results tab for one chosen date and a ticket history tab for a date range, each filled
 * from a Web coroutine. Every fetch first destroys the active rows, converts the dd/MM/yyyy label
 * text to yyyy-MM-dd, and in the request callback clones hidden templates into rows at a fixed
 * spacing, then sizes the container to fit. A network error or non-200 reply opens the reconnect
 * panel instead. History rows get a details button that lists the ticket's digits and quantities,
 * and claimable rows a status button whose claim updates the balance and reloads the history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InfoPanelController : MonoBehaviour
{
    public GameObject reConnectPanel;
    public GameObject messagePanel;
    public GameObject detailsPanel;
    public TextMeshProUGUI messageText;
    public TextMeshProUGUI balanceText;

    public GameObject resultPanel;
    public GameObject gameHistoryPanel;

    public GameObject resultContainer;
    public GameObject resultTemplate;
    public TextMeshProUGUI resultDate;

    public GameObject fetchHistoryContainer;
    public GameObject fetchHistoryTemplate;
    public TextMeshProUGUI fetchHistoryFromDate;
    public TextMeshProUGUI fetchHistoryToDate;

    public GameObject detailsContainer;
    public GameObject detailsTemplate;


    public String game;
    private String userId;
    private String ticketString;

    public void Start()
    {
        // Slashes are escaped so they stay literal instead of becoming the culture's date
        // separator, matching the dd/MM/yyyy pattern later parsed back from these labels.
        String currentDate = DateTime.Now.ToString("dd\\/MM\\/yyyy");
        resultDate.text = fetchHistoryFromDate.text = fetchHistoryToDate.text = currentDate;
        // Templates are hidden because the fetch routines destroy only active children, which
        // keeps the templates alive for cloning.
        resultTemplate.SetActive(false);
        fetchHistoryTemplate.SetActive(false);
    }

    void UnAuthorized()
    {
        reConnectPanel.SetActive(true);
    }

    public void TryReconnect()
    {
        reConnectPanel.SetActive(false);
        // Reloads build scene 1, the same scene LoginController opens after a successful login.
        SceneManager.LoadScene(1);
    }

    void OpenMessageBox(String message)
    {
        messageText.text = message;
        messagePanel.SetActive(true);

        // Each call starts its own 3-second timer that hides the panel.
        StartCoroutine(ExecuteAfterTime(3));
    }

    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        messagePanel.SetActive(false);
    }

    public void fetchResult()
    {
        // Destroy is deferred to the end of the frame, so removing children here does not disturb
        // the enumeration.
        foreach (Transform child in resultContainer.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        // The label must hold exactly dd/MM/yyyy or ParseExact throws before any request is sent;
        // the server receives yyyy-MM-dd.
        string date = DateTime.ParseExact(resultDate.text, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        Web w = new Web();
        StartCoroutine(w.result(date, (UnityWebRequest www) =>
        {
            // Any transport error or non-200 status opens the reconnect panel and nothing is
            // drawn.
            if (www.isNetworkError || www.responseCode != 200)
            {
                if (Config.debug)
                {
                    Config.printLog(www.responseCode);
                    Config.printLog(www.downloadHandler.text);
                }
                UnAuthorized();
                return;
            }

            if (Config.debug)
            {
                Config.printLog(www.responseCode);
                Config.printLog(www.downloadHandler.text);
            }
            JSONNode result = JSON.Parse(www.downloadHandler.text);
            // Rows are built only when the response's error flag is not true; otherwise the
            // cleared container stays empty.
            if (!result["error"].AsBool)
            {
                JSONArray resultArray = result["data"].AsArray;
                int sliderValue = resultArray.Count;
                for (int i = 0; i < resultArray.Count; i++)
                {
                    Transform resultTemp = Instantiate(resultTemplate.transform, resultContainer.transform);
                    // Result blocks are stacked 687 units apart, so block i sits at y = -687 * i,
                    // e.g. the third block at -1374.
                    resultTemp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -687 * (i));
                    resultTemp.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = resultArray[i]["drawtime"];
                    // The array's JSON text such as [5,1203] loses its brackets and is split on
                    // commas into 5 and 1203.
                    string[] numbers = resultArray[i]["numbers"].ToString().Trim('[').Trim(']').Split(',');
                    int minNumber = 0;

                    // The 10 by 10 grid maps cell (j, k) to a band of 100 numbers starting at
                    // minNumber, which grows by 100 per cell, so cell (1, 2) covers 1200 to 1299;
                    // every cell rescans the whole list and a cell with no match gets empty text.
                    for (int j = 0; j < 10; j++)
                    {
                        for (int k = 0; k < 10; k++)
                        {
                            string cellNumbers = "";
                            for (int l = 0; l < numbers.Length; l++)
                            {
                                int num = int.Parse(numbers[l]);
                                if (num >= minNumber && num <= (minNumber + 99))
                                {
                                    // Matches are zero-padded to four digits and space-separated,
                                    // e.g. 5 shows as 0005; TrimEnd then drops the final space.
                                    cellNumbers += numbers[l].PadLeft(4, '0') + " ";
                                }
                            }
                            resultTemp.GetChild(1).GetChild(j).GetChild(k).GetChild(0).GetComponent<Text>().text = cellNumbers.TrimEnd();
                            minNumber += 100;
                        }
                    }
                    resultTemp.gameObject.AddComponent<TableRowOver>();
                    resultTemp.gameObject.SetActive(true);
                }


                // Content height matches the stack so scrolling reaches every block, e.g. 3
                // results give 2061.
                resultContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(resultContainer.GetComponent<RectTransform>().sizeDelta.x,(sliderValue * 687));
            }
        }));
    }

    /// <summary>
    /// Copies each element's JSON text into a string array in order; ToString keeps quotes on
    /// string elements, and an empty array gives an empty result.
    /// </summary>
    public static String[] AsStringArray(JSONArray arrayJson)
    {
        String[] ReturnArray = new String[arrayJson.Count];
        int counter = 0;
        foreach (KeyValuePair<string, JSONNode> kvp in arrayJson)
        {
            JSONNode currentNode = kvp;
            ReturnArray[counter] = currentNode.ToString();
            counter++;
        }
        return ReturnArray;
    }

    public void fetchGameHistory()
    {
        foreach (Transform child in fetchHistoryContainer.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        string fromDate = DateTime.ParseExact(fetchHistoryFromDate.text, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        // Both labels must parse as dd/MM/yyyy or ParseExact throws before the request starts.
        string toDate = DateTime.ParseExact(fetchHistoryToDate.text, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        Web w = new Web();
        StartCoroutine(w.gameHistory(fromDate, toDate, (UnityWebRequest www) =>
        {
            if (www.isNetworkError || www.responseCode != 200)
            {
                if (Config.debug)
                {
                    Config.printLog(www.responseCode);
                    Config.printLog(www.downloadHandler.text);
                }
                UnAuthorized();
                return;
            }

            if (Config.debug)
            {
                Config.printLog(www.responseCode);
                Config.printLog(www.downloadHandler.text);
            }

            JSONNode result = JSON.Parse(www.downloadHandler.text);
            if (!result["error"].AsBool)
            {
                JSONArray ticketArray = result["data"].AsArray;
                int sliderValue = ticketArray.Count;
                for (int i = 0; i < ticketArray.Count; i++)
                {
                    Transform temp = Instantiate(fetchHistoryTemplate.transform, fetchHistoryContainer.transform);
                    // Rows are 51 units apart below a 70-unit offset: row i sits at -51 * i - 70,
                    // e.g. row 2 at -172.
                    temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-51 * (i)) + -70);
                    temp.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = ticketArray[i]["transaction_id"];//ticket number
                    temp.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = ticketArray[i]["amount"];
                    // The win amount column is filled only for claimed tickets; every other status
                    // shows a dash.
                    if (ticketArray[i]["type"] == "Already Claimed")
                    {
                        temp.GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = ticketArray[i]["winAmount"];
                    }
                    else
                    {
                        temp.GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = "-";
                    }
                    temp.GetChild(4).GetChild(0).GetComponent<TextMeshProUGUI>().text = (string)ticketArray[i]["date"] + " " + (string)ticketArray[i]["end_time"];
                    temp.GetChild(5).GetChild(0).GetComponent<TextMeshProUGUI>().text = ticketArray[i]["playDate"];
                    temp.GetChild(6).GetChild(0).GetComponent<TextMeshProUGUI>().text = ticketArray[i]["type"];
                    // The status label turns green for claimed and red for canceled tickets; other
                    // statuses keep the template color.
                    if (ticketArray[i]["type"] == "Already Claimed")
                    {
                        temp.GetChild(6).GetChild(0).GetComponent<TextMeshProUGUI>().color = new Color32(0, 255, 0, 255);
                    }
                    if (ticketArray[i]["type"] == "Already Canceled")
                    {
                        temp.GetChild(6).GetChild(0).GetComponent<TextMeshProUGUI>().color = new Color32(255, 0, 0, 255);
                    }

                    // Held in a per-iteration local so each row's button opens its own ticket; a
                    // lambda reading ticketArray[i] would see the shared loop variable's later
                    // value.
                    JSONArray currentTicket = ticketArray[i]["displayTicket"][0]["numbers"].AsArray;
                    temp.GetChild(3).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        details(currentTicket);
                    });

                    // Only rows with status Claim Ticket get a click handler on the status label,
                    // sending that row's txnId to claim.
                    if (ticketArray[i]["type"] == "Claim Ticket")
                    {
                        String txnId = ticketArray[i]["txnId"];
                        temp.GetChild(6).GetChild(0).GetComponent<TextMeshProUGUI>().GetComponent<Button>().onClick.AddListener(() =>
                        {
                            claim(txnId);
                        });
                    }
                    temp.gameObject.SetActive(true);
                }
                // Container height covers all rows plus the offset, e.g. 4 rows give 274.
                fetchHistoryContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(fetchHistoryContainer.GetComponent<RectTransform>().sizeDelta.x, (sliderValue * 51) + 70);
            }
        }));
    }

    public void refresh()
    {
        fetchGameHistory();
    }

    public void closeInfoPopup(GameObject infoPanel)
    {
        infoPanel.SetActive(false);
    }

    public void openTab(String tab)
    {
        // Both panels are hidden first so at most one shows; a tab name other than Result or Game
        // History leaves both hidden and fetches nothing.
        resultPanel.SetActive(false);
        gameHistoryPanel.SetActive(false);

        if (tab.Equals("Result"))
        {
            resultPanel.SetActive(true);
            this.fetchResult();
        }
        else if (tab.Equals("Game History"))
        {
            gameHistoryPanel.SetActive(true);
            this.fetchGameHistory();
        }
    }

    public void closeDetailsPanel()
    {
        detailsPanel.SetActive(false);
    }

    /// <summary>
    /// Splits on commas outside double quotes and strips the quotes, e.g. "a,b",c gives a,b and c.
    /// The buffer is trimmed after every character, so spaces never survive and a b becomes ab; a
    /// trailing comma adds an empty last element, and empty input returns an empty array.
    /// </summary>
    private String[] SplitString(String stringToSplit)
    {
        char[] characters = stringToSplit.ToCharArray();

        List<String> temp = new List<String>();
        String str = "";
        Boolean open_quote = false;
        int counter = 0;
        foreach (char s in characters)
        {
            counter++;
            if (s == '"')
            {
                if (open_quote == false)
                {
                    open_quote = true;
                }
                else if (open_quote == true)
                {
                    open_quote = false;
                }
            }
            if (s != ',')
            {
                str += s;
            }
            else if (s == ',' && open_quote != false)
            {
                str += s;
            }
            else
            {
                temp.Add(str);
                str = "";
            }
            str = str.Replace('"', ' ').Trim();
            if (counter == characters.Length)
            {
                temp.Add(str);
                str = "";
            }
        }

        return temp.ToArray();
    }

    public void details(JSONNode currentTicket)
    {
        // A null ticket shows a prompt instead of opening the panel.
        if (currentTicket != null)
        {
            detailsPanel.SetActive(true);

            foreach (Transform child in detailsContainer.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Destroy(child.gameObject);
                }
            }
            for (int i = 0; i < currentTicket.Count; i++)
            {
                Transform temp = Instantiate(detailsTemplate.transform, detailsContainer.transform);
                // Detail rows are 70 units apart below a 40-unit offset, e.g. row 1 at -110; the
                // container later grows to count * 70 + 40.
                temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-70 * (i)) + -40);
                // The digit's JSON text is zero-padded to four characters, e.g. 7 becomes 0007.
                temp.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = currentTicket[i]["digit"].ToString().PadLeft(4, '0');
                temp.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = currentTicket[i]["quantity"];
                temp.gameObject.AddComponent<TableRowOver>();
                temp.gameObject.SetActive(true);
            }
            detailsContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(detailsContainer.GetComponent<RectTransform>().sizeDelta.x, (currentTicket.Count * 70) + 40);
        }
        else{
            this.OpenMessageBox("Please select Ticket.");
        }
    }

    void claim(String txnId)
    {
        Web w = new Web();
        StartCoroutine(w.Claim(txnId, (UnityWebRequest www) =>
        {
            if (www.isNetworkError || www.responseCode != 200)
            {
                if (Config.debug)
                {
                    Debug.Log(www.responseCode);
                    Debug.Log(www.downloadHandler.text + www.error);
                }
                UnAuthorized();
                return;
            }

            if (Config.debug)
            {
                Debug.Log(www.downloadHandler.text);
            }
            JSONNode dashboard = JSON.Parse(www.downloadHandler.text);
            // The server message is shown whether or not the claim succeeded.
            OpenMessageBox(dashboard["msg"]);
            if (!dashboard["error"].AsBool)
            {
                // On success the balance label takes the returned balance and the history reloads
                // so the list reflects the server after the claim.
                balanceText.text = dashboard["currentBalance"].ToString();
                fetchGameHistory();
            }
        }));
    }
}
