/*
 * Tests the game screen that Scenes.Build wires. The constructor logs in, and xUnit makes a new
 * instance for each test, so every test starts from its own login. Each test then acts with lines
 * like those the example reads and checks texts, colours, container heights and which panels show.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameScreenTests : Play
{
    public GameScreenTests() => LogIn();

    static string Cell(GameObject row, int j, int k) => Scenes.Text(row.transform.GetChild(1).GetChild(j).GetChild(k).GetChild(0).gameObject);

    [Fact]
    public void ResultOfADayFillsEachCellWithItsHundred()
    {
        Do("type ResultDate 01/12/2026", "press Result", "press Result");
        var rows = Rows(Scenes.info.resultContainer);
        Assert.Equal(2, rows.Length);
        Assert.Equal("10:00 AM", Scenes.Text(rows[0].transform.GetChild(0).GetChild(0).gameObject));
        Assert.Equal(("0012 0045", "", "0345", "4567", "9999"), (Cell(rows[0], 0, 0), Cell(rows[0], 0, 1), Cell(rows[0], 0, 3), Cell(rows[0], 4, 5), Cell(rows[0], 9, 9)));
        Assert.Equal(("0000", "0100", "5050"), (Cell(rows[1], 0, 0), Cell(rows[1], 0, 1), Cell(rows[1], 5, 0)));
        // The result container's height is 687 per result row: 2 rows give 1374.
        Assert.Equal(2 * 687, Scenes.info.resultContainer.GetComponent<RectTransform>().sizeDelta.y);
        Assert.All(rows, row => Assert.NotNull(row.GetComponent<TableRowOver>()));
    }

    [Fact]
    public void HistoryListsTheTicketsBetweenTheDates()
    {
        Do("type From 01/12/2026", "type To 02/12/2026", "press History");
        var rows = Rows(Scenes.info.fetchHistoryContainer);
        Assert.Equal(new[]
        {
            "T1001 | 20 | - | 2026-12-01 10:00 AM | 2026-12-01 09:41 | Claim Ticket",
            "T1002 | 10 | 90 | 2026-12-01 10:15 AM | 2026-12-01 09:50 | Already Claimed",
            "T1003 | 5 | - | 2026-12-02 10:00 AM | 2026-12-02 09:30 | Already Canceled",
        }, rows.Select(Scenes.RowText));
        Color Status(GameObject row) => row.transform.GetChild(6).GetChild(0).GetComponent<TextMeshProUGUI>().color;
        // One colour per status, in row order: white for Claim Ticket, green for Already Claimed
        // and red for Already Canceled.
        Assert.Equal(new Color[] { Color.white, new Color32(0, 255, 0, 255), new Color32(255, 0, 0, 255) }, rows.Select(Status));
        // The height is 51 per ticket row plus 70: 3 rows give 223.
        Assert.Equal(3 * 51 + 70, Scenes.info.fetchHistoryContainer.GetComponent<RectTransform>().sizeDelta.y);
        // The later To date widens the range, and the refresh brings in a fourth ticket.
        Do("type To 05/12/2026", "press Refresh");
        Assert.Equal(4, Rows(Scenes.info.fetchHistoryContainer).Length);
    }

    [Fact]
    public void DetailsListTheDigitsAndNoTicketShowsAMessageForThreeSeconds()
    {
        Do("type From 01/12/2026", "press History", "press Details 1");
        Assert.Equal(new[] { "0007 | 2", "1234 | 1" }, Rows(Scenes.info.detailsContainer).Select(Scenes.RowText));
        Do("press Close");
        Assert.False(Scenes.info.detailsPanel.activeSelf);
        Do("press Details 3");
        Assert.False(Scenes.info.detailsPanel.activeSelf);
        Assert.Equal("Please select Ticket.", Scenes.info.messageText.text);
        // The message is still shown at 2.8 s and gone by 3.1 s, so it closes about three seconds
        // after it opened.
        Frames(2.8f);
        Assert.True(Scenes.info.messagePanel.activeSelf);
        Frames(0.3f);
        Assert.False(Scenes.info.messagePanel.activeSelf);
    }

    [Fact]
    public void ClaimCreditsTheWinAndReloadsTheHistory()
    {
        Do("type From 01/12/2026", "press History");
        // Kept from the row as it was before the claim; pressing it after the reload asks to claim
        // the same ticket again, which is refused and leaves the balance as it was.
        var stale = Scenes.Find("Status").GetComponent<Button>();
        Do("press Status 1");
        Assert.Equal(("Ticket claimed.", "120.5"), (Scenes.info.messageText.text, Scenes.info.balanceText.text));
        Assert.Equal("T1001 | 20 | 20 | 2026-12-01 10:00 AM | 2026-12-01 09:41 | Already Claimed", Scenes.RowText(Rows(Scenes.info.fetchHistoryContainer)[0]));
        stale.onClick.Invoke();
        Host.Settle();
        Assert.Equal(("This ticket can't be claimed.", "120.5"), (Scenes.info.messageText.text, Scenes.info.balanceText.text));
    }

    [Fact]
    public void LostSessionShowsReconnectAndTryReconnectReloadsTheScreen()
    {
        Do("type From 01/12/2026", "press History");
        // A token that no login gave, so the next call that needs one finds the session lost.
        PlayerPrefs.SetString("token", "stale");
        foreach (var action in new[] { "press Status 1", "press History", "press Result" })
        {
            // Taken before the action because Reconnect rebuilds the scene and replaces
            // Scenes.info, which NotSame then checks.
            var screen = Scenes.info;
            Do(action);
            Assert.True(screen.reConnectPanel.activeSelf, action);
            Do("press Reconnect");
            Assert.False(screen.reConnectPanel.activeSelf);
            Assert.NotSame(screen, Scenes.info);
        }
    }

    [Fact]
    public void OkClosesThePopup()
    {
        Scenes.info.messagePanel.SetActive(true);
        Do("press OK");
        Assert.False(Scenes.info.messagePanel.activeSelf);
    }
}
