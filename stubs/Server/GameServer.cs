// Stand-in for the game server: not the real one. It serves the endpoints that Web.cs posts to, under /api/ on
// loopback at the port given at its start, from the data file given at its start, so that the scripts can run.
// Usage: Server <port> <data.json>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class GameServer
{
    readonly HttpListener listener = new();
    readonly JsonObject data;
    readonly Dictionary<string, JsonNode> sessions = new();

    public static void Main(string[] args)
    {
        new GameServer(int.Parse(args[0]), args[1]);
        Console.WriteLine($"game server stand-in on http://127.0.0.1:{args[0]}/api/");
        Thread.Sleep(Timeout.Infinite);
    }

    public GameServer(int port, string dataFile)
    {
        data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            var form = HttpUtility.ParseQueryString(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
            var answer = Answer(context.Request.Url.AbsolutePath.Substring("/api/".Length), form);
            context.Response.StatusCode = answer == null ? 401 : 200;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? "{\"error\":true,\"message\":\"Unauthorized\"}"));
            context.Response.Close();
        }
    }

    static JsonObject Ok(string key, JsonNode value) => new() { ["error"] = false, [key] = value };
    static JsonObject Refused(string key, string message) => new() { ["error"] = true, [key] = message };

    // The answer to one call, or null for a token that no login gave.
    JsonObject Answer(string endpoint, NameValueCollection form)
    {
        if (endpoint == "version") return Ok("version", data["version"].DeepClone());
        if (endpoint == "login")
        {
            var found = data["players"].AsArray().FirstOrDefault(p => (string)p["username"] == form["username"] && (string)p["password"] == form["password"]);
            if (found == null) return Refused("message", "Invalid username or password.");
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = found;
            return Ok("token", token);
        }
        if (!sessions.TryGetValue(form["token"] ?? "", out var player)) return null;
        var all = data["tickets"].AsArray();
        var tickets = all.Where(t => (string)t["username"] == (string)player["username"]).ToList();
        var draws = data["draws"].AsArray();
        switch (endpoint)
        {
            case "result-by-date":
                return Ok("data", new JsonArray(draws.Where(d => (string)d["date"] == form["date"]).Select(d => d.DeepClone()).ToArray()));
            case "game-history":
                return Ok("data", new JsonArray(tickets.Where(t => string.CompareOrdinal((string)t["date"], form["from"]) >= 0
                    && string.CompareOrdinal((string)t["date"], form["to"]) <= 0).Select(t => t.DeepClone()).ToArray()));
            case "claim-ticket":
                var ticket = tickets.FirstOrDefault(t => (string)t["txnId"] == form["barcode"] && (string)t["type"] == "Claim Ticket");
                if (ticket == null) return Refused("msg", "This ticket can't be claimed.");
                ticket["type"] = "Already Claimed";
                player["balance"] = (double)player["balance"] + (double)ticket["winAmount"];
                return new() { ["error"] = false, ["msg"] = "Ticket claimed.", ["currentBalance"] = player["balance"].DeepClone() };
            case "update-password":
                if ((string)player["password"] != form["opass"]) return Refused("msg", "Old password does not match.");
                player["password"] = form["npass"];
                return Ok("msg", "Password updated.");
            case "dashboard":
                return Ok("balance", player["balance"].DeepClone());
            case "winning-numbers":
                return Ok("data", draws.LastOrDefault()?.DeepClone());
            case "print-ticket":
                var id = "P" + (all.Count + 1001);
                all.Add(new JsonObject { ["username"] = player["username"].DeepClone(), ["transaction_id"] = id, ["txnId"] = id,
                    ["date"] = DateTime.Now.ToString("yyyy-MM-dd"), ["type"] = "Printed", ["printdata"] = form["printdata"] });
                return Ok("transaction_id", id);
            case "cancel-ticket":
                var newest = tickets.LastOrDefault();
                if (newest == null) return Refused("msg", "No ticket to cancel.");
                newest["type"] = "Already Canceled";
                return Ok("msg", "Ticket canceled.");
        }
        return Refused("message", "Unknown endpoint.");
    }
}
