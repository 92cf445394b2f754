// Stand-in for the game's server: a small HTTP program on loopback that answers sync, find game (and rematch) and save game, keeping saved races in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static class GameServerHost
{
	static readonly List<Dictionary<string, string>> races = new List<Dictionary<string, string>>();
	static JsonObject data;
	static int nextUserId = 1000;

	public static void Main(string[] args)
	{
		int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080");
		Start(port);
		Console.WriteLine("game server on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	// Listens on http://127.0.0.1:<port>/ and answers one request after another until stopped.
	public static HttpListener Start(int port)
	{
		using (StreamReader reader = new StreamReader(typeof(GameServerHost).Assembly.GetManifestResourceStream("data.json")))
			data = JsonNode.Parse(reader.ReadToEnd()).AsObject();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				try { Serve(listener.GetContext()); }
				catch (Exception) { }
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	// A GET (the connection monitor's ping) answers "ok"; each command is a POST of a url-encoded form.
	static void Serve(HttpListenerContext context)
	{
		int status = 200;
		string answer;
		try {
			Dictionary<string, string> form = ReadForm(context.Request);
			string path = context.Request.Url.AbsolutePath;
			if (context.Request.HttpMethod == "GET")
				answer = "ok";
			else if (path == "/cmd/sync")
				answer = Sync(form);
			else if (path == "/cmd/savegame2")
				answer = SaveGame(form);
			else if (path == "/cmd/findgame2")
				answer = FindGame(form);
			else if (path == "/cmd/getbatch")
				answer = "{}";
			else {
				status = 404;
				answer = "unknown command";
			}
		}
		catch (Exception e) {
			status = 400;
			answer = e.Message;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		context.Response.StatusCode = status;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				string[] parts = pair.Split('=', 2);
				form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
			}
		return form;
	}

	static string Field(Dictionary<string, string> form, string key)
	{
		return form.TryGetValue(key, out string value) ? value : "";
	}

	// The synced data of data.json; a new player (no id or no pass) gets a fresh id and pass.
	static string Sync(Dictionary<string, string> form)
	{
		int.TryParse(Field(form, "user_id"), out int user);
		string pass = Field(form, "pass");
		if (user == 0 || pass == "") {
			user = nextUserId++;
			pass = Random.Shared.Next().ToString("x8");
		}
		return new JsonObject { ["user_id"] = user, ["pass"] = pass, ["syncedData"] = data["syncedData"].DeepClone() }.ToJsonString();
	}

	// Keeps the form as told: user_id, room, result, finished and the race (samples, events, bike and looks).
	static string SaveGame(Dictionary<string, string> form)
	{
		races.Add(form);
		return "{}";
	}

	// The latest finished race of the room by another player (on a rematch, which names the
	// opponent: by that player), seen from the other side; else a race made here.
	static string FindGame(Dictionary<string, string> form)
	{
		string user = Field(form, "user_id"), room = Field(form, "room");
		bool rematch = form.TryGetValue("opponent_id", out string opponent);
		Dictionary<string, string> found = races.LastOrDefault(r => Field(r, "room") == room && Field(r, "user_id") != user &&
			Field(r, "finished") == "1" && (!rematch || Field(r, "user_id") == opponent));
		if (found == null)
			return MakeRace(room).ToJsonString();
		JsonObject race = JsonNode.Parse(found["race"]).AsObject();
		race["IsPlayer1"] = !(bool)race["IsPlayer1"];
		race["Opponent"] = new JsonObject { ["Id"] = int.Parse(found["user_id"]), ["Name"] = "Rider " + found["user_id"] };
		return race.ToJsonString();
	}

	// data.json's made race riding the room's distance on the right-hand inner lane, still until
	// the countdown ends, then at its steady speed: a sample every 0.1 s (time, x, z, km/h) to
	// 100 m past the finish, its events before the finish, then the finish event.
	static JsonObject MakeRace(string room)
	{
		JsonNode made = data["madeRace"];
		double target = (double)data["syncedData"]["rooms"].AsArray().First(r => (string)r["Name"] == room)["TargetDistance"] * 1000;
		double start = (double)made["start"], kmh = (double)made["speed"], finish = Math.Round(start + target / (kmh / 3.6), 1);
		JsonArray samples = new JsonArray();
		for (double t = 0, z = 0; z < target + 100; t += 0.1, z = Math.Max(0, t - start) * kmh / 3.6)
			foreach (double value in new[] { t, 1.75, z, t < start ? 0 : kmh })
				samples.Add(Math.Round(value, 2));
		JsonObject race = made["race"].DeepClone().AsObject();
		JsonArray events = new JsonArray(race["MultiplayerData"]["Events"].AsArray().Where(e => (double)e["Time"] < finish).Select(e => e.DeepClone()).ToArray());
		events.Add(new JsonObject { ["Time"] = finish, ["DataType"] = 3 });
		race["MultiplayerData"] = new JsonObject { ["CarData"] = samples, ["Events"] = events };
		return race;
	}
}
