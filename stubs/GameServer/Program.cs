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
	static readonly object gate = new object();
	static readonly List<JsonObject> races = new List<JsonObject>();
	static readonly Random random = new Random();
	static JsonObject data;
	static int nextUserId = 1000;

	// Listens on http://127.0.0.1:<port>/ and serves each request on the thread pool.
	public static HttpListener Start(int port)
	{
		data = JsonNode.Parse(LoadData()).AsObject();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Thread thread = new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		});
		thread.IsBackground = true;
		thread.Start();
		return listener;
	}

	static string LoadData()
	{
		Stream stream = typeof(GameServerHost).Assembly.GetManifestResourceStream("data.json");
		if (stream != null)
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
	}

	static void Serve(HttpListenerContext context)
	{
		int status = 200;
		string answer;
		try {
			Dictionary<string, string> form = ReadForm(context.Request);
			string path = context.Request.Url.AbsolutePath.TrimEnd('/');
			if (context.Request.HttpMethod != "POST")
				answer = "ok";
			else if (path == "/cmd/sync")
				answer = Sync(form);
			else if (path == "/cmd/savegame2")
				answer = SaveGame(form);
			else if (path == "/cmd/findgame2")
				answer = FindGame(form);
			else if (path == "/cmd/getbatch")
				answer = "{\"ok\":1}";
			else {
				status = 404;
				answer = "{\"error\":\"unknown command\"}";
			}
		}
		catch (Exception e) {
			status = 400;
			answer = new JsonObject { ["error"] = e.Message }.ToJsonString();
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		try {
			context.Response.StatusCode = status;
			context.Response.ContentType = answer.StartsWith("{") ? "application/json" : "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		catch (Exception) { }
	}

	// Fields of a url-encoded body and of the query string.
	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		string body = "";
		if (request.HasEntityBody)
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
		foreach (string text in new[] { request.Url.Query.TrimStart('?'), body })
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		return form;
	}

	static string Field(Dictionary<string, string> form, string key)
	{
		return form.TryGetValue(key, out string value) ? value : "";
	}

	static int IntField(Dictionary<string, string> form, string key)
	{
		int.TryParse(Field(form, key), out int value);
		return value;
	}

	// A new player (no id or no pass) gets a fresh id and pass.
	static string Sync(Dictionary<string, string> form)
	{
		int userId = IntField(form, "user_id");
		string pass = Field(form, "pass");
		lock (gate) {
			if (userId == 0 || pass == "") {
				userId = nextUserId++;
				pass = random.Next().ToString("x8");
			}
		}
		return new JsonObject {
			["user_id"] = userId,
			["pass"] = pass,
			["syncedData"] = data["syncedData"].DeepClone()
		}.ToJsonString();
	}

	static string SaveGame(Dictionary<string, string> form)
	{
		JsonObject race = JsonNode.Parse(Field(form, "race")).AsObject();
		race["SelfFinished"] = false;
		JsonObject saved = new JsonObject {
			["user_id"] = IntField(form, "user_id"),
			["room"] = Field(form, "room"),
			["result"] = IntField(form, "result"),
			["finished"] = IntField(form, "finished") == 1,
			["finish_time"] = Field(form, "finish_time"),
			["race"] = race
		};
		lock (gate)
			races.Add(saved);
		Console.WriteLine("saved a race of user " + saved["user_id"] + " in room " + saved["room"] + (IntField(form, "finished") == 1 ? " (finished)" : ""));
		return "{\"ok\":1}";
	}

	// The latest finished race of the room by another player (for a rematch: by that opponent),
	// seen from the other side; else a race made here (a rematch of a made race keeps its name).
	static string FindGame(Dictionary<string, string> form)
	{
		int userId = IntField(form, "user_id");
		string room = Field(form, "room");
		bool rematch = IntField(form, "rematch") == 1;
		int opponentId = IntField(form, "opponent_id");
		JsonObject found;
		lock (gate)
			found = races.LastOrDefault(r => (string)r["room"] == room && (int)r["user_id"] != userId && (bool)r["finished"] &&
				(!rematch || (int)r["user_id"] == opponentId));
		JsonObject race;
		if (found != null) {
			race = found["race"].DeepClone().AsObject();
			race["IsPlayer1"] = !(bool)race["IsPlayer1"];
			race["Opponent"] = new JsonObject { ["Id"] = (int)found["user_id"], ["Name"] = "Rider " + found["user_id"] };
		}
		else
			race = MakeRace(room, rematch ? Field(form, "opponent_name") : "");
		Console.WriteLine("user " + userId + (rematch ? " rematches " : " finds ") + race["Opponent"]["Name"] + " in room " + room);
		return race.ToJsonString();
	}

	// Rides the room's distance at a steady speed on the right-hand inner lane (x 1.75): samples every
	// 0.1 s (time, x, z, speed), a few near passes, nitro, one crash (a short slow-down), the finish.
	static JsonObject MakeRace(string room, string name)
	{
		JsonNode roomData = data["syncedData"]["rooms"].AsArray().FirstOrDefault(r => (string)r["Name"] == room);
		if (roomData == null)
			throw new ArgumentException("no room " + room);
		double target = (double)roomData["TargetDistance"] * 1000;
		JsonObject ghost = data["ghost"].AsObject();
		double start = (double)ghost["start"];
		double speed;
		string bike;
		lock (gate) {
			speed = (double)ghost["speed"] * (0.9 + 0.2 * random.NextDouble());
			JsonArray bikes = ghost["bikes"].AsArray();
			bike = (string)bikes[random.Next(bikes.Count)];
			JsonArray names = ghost["names"].AsArray();
			if (name == "")
				name = (string)names[random.Next(names.Count)];
		}
		double crashAt = (double)ghost["crashAt"];
		JsonArray events = new JsonArray();
		foreach (JsonNode e in ghost["events"].AsArray())
			events.Add(e.DeepClone());
		events.Add(new JsonObject { ["Time"] = crashAt, ["DataType"] = 1, ["AIIndex"] = -1, ["CollisionType"] = 2, ["CarCrashed"] = true });
		JsonArray samples = new JsonArray();
		double z = 0, finish = -1;
		for (int i = 0; finish < 0 || z < target + 100; i++) {
			double t = i * 0.1;
			double v = t < start ? 0 : t >= crashAt && t < crashAt + 1 ? speed * 0.3 : speed;
			samples.Add(Math.Round(t, 2));
			samples.Add(1.75);
			samples.Add(Math.Round(z, 2));
			samples.Add(Math.Round(v, 1));
			z += v / 3.6 * 0.1;
			if (finish < 0 && z > target)
				finish = t + 0.1;
		}
		events.Add(new JsonObject { ["Time"] = Math.Round(finish, 2), ["DataType"] = 3 });
		List<JsonNode> sorted = events.OrderBy(e => (double)e["Time"]).Select(e => e.DeepClone()).ToList();
		return new JsonObject {
			["IsPlayer1"] = false,
			["Room"] = room,
			["Opponent"] = new JsonObject { ["Id"] = 0, ["Name"] = name },
			["Car"] = new JsonObject { ["CarModel"] = bike, ["ColorID"] = 0, ["DecalID"] = 0, ["TireID"] = 0 },
			["MultiplayerData"] = new JsonObject { ["CarData"] = samples, ["Events"] = new JsonArray(sorted.ToArray()) }
		};
	}
}

public static class ServerProgram
{
	public static void Main(string[] args)
	{
		int port = 5080;
		string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		if (!string.IsNullOrEmpty(setting))
			port = int.Parse(setting);
		GameServerHost.Start(port);
		Console.WriteLine("game server on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}
