using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does and types its commands; returns what it printed.
public static class Game
{
	static bool registered;
	static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

	// Each start is a new process for the game: its static fields (and the stand-ins') go back to their first values.
	static Game()
	{
		foreach (Type t in new[] { typeof(MenuController), typeof(GarnodorManager) }.SelectMany(t => t.Assembly.GetTypes()))
		{
			if (t.IsGenericTypeDefinition) continue;
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !(f.IsInitOnly && !(f.GetValue(null) is ICollection c && c.Count == 0))) statics.Add((f, f.GetValue(null)));
		}
	}

	static void Restore()
	{
		foreach (var (f, value) in statics)
		{
			if (!f.IsInitOnly) f.SetValue(null, value);
			else if (f.GetValue(null) is IList list) list.Clear();
			else if (f.GetValue(null) is IDictionary map) map.Clear();
		}
	}

	// A new player unless the folder of an earlier start is given; returns the player's folder.
	public static string Start(string prefs = null)
	{
		prefs = prefs ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", prefs);
		Restore();
		if (!registered) Program.RegisterScenes();
		registered = true;
		Capture(() => EngineHost.Boot("mainmenu"));
		return prefs;
	}

	// The game's server stand-in on a port of its own, which the engine maps the game's host to.
	public static HttpListener StartServer()
	{
		int port = new System.Random().Next(20000, 40000);
		HttpListener server = GameServerHost.Start(port);
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "motoracing.example=127.0.0.1:" + port);
		return server;
	}

	public static void StopServer(HttpListener server)
	{
		if (server.IsListening) server.Stop();
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
	}

	public static string Run(params string[] commands)
	{
		return Capture(() => { foreach (var c in commands) Program.Execute(c); });
	}

	static string Capture(Action action)
	{
		var old = Console.Out;
		var w = new StringWriter();
		int errors = EngineHost.ExceptionCount;
		Console.SetOut(w);
		try { action(); }
		finally { Console.SetOut(old); }
		Assert.True(errors == EngineHost.ExceptionCount, w.ToString());
		return w.ToString();
	}

	// Rides on a tenth of a second at a time until the condition holds, at most the given seconds.
	public static string Until(Func<bool> condition, float seconds = 60)
	{
		var printed = new System.Text.StringBuilder();
		for (float t = 0; t < seconds && !condition(); t += 0.1f) printed.Append(Run("wait 0.1"));
		Assert.True(condition(), printed.ToString());
		return printed.ToString();
	}

	// Plays the race set-up from the menu: play now, next, a level, a mode.
	public static string Race(string mode, string level = "village")
	{
		return Run("call DailyBonusController.buttonCloseClicked", "wait 1", "call MenuController.buttonPlaynowClicked false", "wait 1",
			"call GarageController.buttonNextClicked", "call LevelMenuController.buttonLevelClicked " + level,
			"call ModeSelectController." + mode, "wait 1");
	}

	// The race set-up, then the controls tutorial closed and the countdown over: the race runs.
	public static string Ride(string mode, string level = "village")
	{
		string printed = Race(mode, level) + Run("call TutorialController.buttonCloseClicked");
		return printed + Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
	}
}
