// The start: builds the scene "mainmenu", runs frames and takes one typed command a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Registers the scene builders before booting the menu scene, then reads commands from
	/// standard input until input ends or a quit; blank lines and lines starting with # are
	/// skipped.
	/// </summary>
	public static void Main()
	{
		RegisterScenes();
		EngineHost.Boot("mainmenu");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length > 0 && !line.StartsWith("#") && !Execute(line)) break;
		}
	}

	public static void RegisterScenes()
	{
		EngineHost.RegisterScene("mainmenu", MainMenuScene.Build);
		EngineHost.RegisterScene("game", GameScene.Build);
	}

	// Runs one command; false on quit.
	public static bool Execute(string line)
	{
		Console.WriteLine("> " + line);
		// Splits once, so the first word is the command and the trimmed rest its argument: "click
		// CLOSE#2" gives "click" and "CLOSE#2". The line needs a non-space character, or parts is
		// empty.
		var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			// quit, show and unknown commands return without a frame; every other command runs one
			// EngineHost.Frame afterwards, even after printing an error.
			case "quit": return false;
			case "show": Show(); return true;
			case "call": Call(arg); break;
			case "click": Click(arg); break;
			case "key":
				if (Enum.TryParse(arg, true, out KeyCode key)) EngineHost.PressKey(key); else Console.WriteLine("no such key " + arg);
				break;
			// tilt and wait parse with the invariant culture, so "0.5" works in any locale; a
			// malformed number throws out of Execute.
			case "tilt": EngineHost.SetTilt(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "wait": EngineHost.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			default: Console.WriteLine("no such command " + parts[0]); return true;
		}
		EngineHost.Frame();
		return true;
	}

	/// <summary>
	/// Looks in the game assembly, this one, then every loaded assembly, and takes the first type
	/// whose simple name matches; an assembly that cannot load all its types still offers the ones
	/// it could.
	/// </summary>
	static Type FindType(string name) =>
		new[] { typeof(MenuController).Assembly, typeof(Program).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
			.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
			.FirstOrDefault(t => t.Name == name);

	static void Call(string arg)
	{
		var tok = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int dot = tok.Length > 0 ? tok[0].LastIndexOf('.') : -1;
		// The text before the last dot is the type name and the rest the method; a missing dot or
		// a leading dot gets the usage line.
		if (dot < 1) { Console.WriteLine("usage: call Type.method [args]"); return; }
		string typeName = tok[0].Substring(0, dot), name = tok[0].Substring(dot + 1);
		var type = FindType(typeName);
		if (type == null) { Console.WriteLine("no such type " + typeName); return; }
		var args = tok.Skip(1).ToArray();
		// Takes the first public overload with that name whose required parameters are all covered
		// and which either has room for every argument or ends in a string parameter that can
		// absorb the surplus.
		var m = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Where(x => x.Name == name)
			.FirstOrDefault(x => { var ps = x.GetParameters(); return ps.Count(p => !p.IsOptional) <= args.Length && (args.Length <= ps.Length || ps.Length > 0 && ps[^1].ParameterType == typeof(string)); });
		if (m == null) { Console.WriteLine("no such method " + typeName + "." + name + " taking " + args.Length + " argument(s)"); return; }
		object target = null;
		if (!m.IsStatic)
		{
			// For components the target is the first found instance that is enabled, where
			// components that are not Behaviours always count; other types need a static instance
			// property or field.
			if (typeof(Component).IsAssignableFrom(type))
				target = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault(c => !(c is Behaviour b) || b.enabled);
			else
				target = (object)type.GetProperty("instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null)
					?? type.GetField("instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
			if (target == null) { Console.WriteLine("no active " + typeName); return; }
		}
		var ps = m.GetParameters();
		var vals = new object[ps.Length];
		try
		{
			for (int i = 0; i < ps.Length; i++)
			{
				// A missing argument takes the parameter's default value, and a final string
				// parameter gets all remaining words joined by spaces: args "3 big red" against
				// (int, string) give 3 and "big red".
				string s = i >= args.Length ? null : i == ps.Length - 1 && ps[i].ParameterType == typeof(string) ? string.Join(" ", args.Skip(i)) : args[i];
				vals[i] = s == null ? ps[i].DefaultValue : Parse(s, ps[i].ParameterType);
			}
		}
		catch (Exception e) { Console.WriteLine("bad argument: " + e.Message); return; }
		try
		{
			// Invoke wraps exceptions from the called method, so the inner one is logged instead.
			var r = m.Invoke(target, vals);
			// A returned enumerator is started as a coroutine on the target; any other non-void
			// result is printed after "= ", so an enumerator from a static method is printed, not
			// run.
			if (r is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			else if (m.ReturnType != typeof(void)) Console.WriteLine("= " + r);
		}
		catch (TargetInvocationException e) { EngineHost.LogException(e.InnerException ?? e); }
	}

	/// <summary>
	/// Enum names parse ignoring case; other types go through Convert.ChangeType with the invariant
	/// culture, so "true" or "1.5" parse the same everywhere.
	/// </summary>
	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// Active objects, roots in creation order, each followed by its children.
	static IEnumerable<GameObject> Tree() => EngineHost.Objects.Where(g => g.transform.parent == null).SelectMany(g => Walk(g));
	/// <summary>
	/// An object that is not activeInHierarchy cuts off its whole subtree, so nothing under a
	/// closed container is listed or clicked.
	/// </summary>
	static IEnumerable<GameObject> Walk(GameObject g) =>
		g.activeInHierarchy ? new[] { g }.Concat(Enumerable.Range(0, g.transform.childCount).SelectMany(i => Walk(g.transform.GetChild(i).gameObject))) : Enumerable.Empty<GameObject>();

	/// <summary>
	/// GetComponentInChildren finds the first Text on the button or below it.
	/// </summary>
	static string Label(Button b) => b.GetComponentInChildren<Text>()?.text?.Trim() ?? "";

	static bool Reachable(Component c)
	{
		// Any enabled CanvasGroup on the object or above it with blocksRaycasts off makes the
		// button unreachable, as with the mission end panel while it is faded out.
		for (var t = c.transform; t != null; t = t.parent)
		{
			var g = t.GetComponent<CanvasGroup>();
			if (g != null && g.enabled && !g.blocksRaycasts) return false;
		}
		return true;
	}

	static void Click(string text)
	{
		// Only enabled, interactable, reachable buttons count, kept in listing order.
		var buttons = Tree().Select(g => g.GetComponent<Button>())
			.Where(b => b != null && b.enabled && b.IsInteractable() && Reachable(b)).ToList();
		// "TEXT#n" picks the n-th (from 1) of several buttons that share a label or path.
		int hash = text.LastIndexOf('#'), nth = 1;
		// int.TryParse sets nth to 0 on failure, so it is set back to 1; a # in the first position
		// stays part of the text. Example: "CLOSE#2" looks for the second CLOSE button.
		if (hash > 0 && int.TryParse(text.Substring(hash + 1), out nth)) text = text.Substring(0, hash); else nth = 1;
		// Label matches win; paths are tried only when there is no nth label match, and a path
		// matches when it equals the text or ends in "/" plus the text.
		var hit = buttons.Where(b => Label(b) == text).Skip(nth - 1).FirstOrDefault() ?? buttons.Where(b =>
		{
			var p = EngineHost.PathOf(b.gameObject);
			return p == text || p.EndsWith("/" + text);
		}).Skip(nth - 1).FirstOrDefault();
		if (hit == null) { Console.WriteLine("no button " + text); return; }
		// Handler exceptions are logged, not thrown.
		try { hit.onClick.Invoke(); } catch (Exception e) { EngineHost.LogException(e); }
	}

	static void Show()
	{
		foreach (var g in Tree())
		{
			var b = g.GetComponent<Button>();
			var t = g.GetComponent<Text>();
			var tm = g.GetComponent<TextMesh>();
			// A button always prints its label, and the fallbacks cover plain texts: a disabled
			// Text prints nothing, and a TextMesh is read only when there is no Text.
			string path = EngineHost.PathOf(g), text = b != null ? Label(b) : t != null && t.enabled ? t.text : tm?.text;
			// Buttons are marked "off" when not interactable; a text equal to its parent button's
			// label is skipped so the label is not listed twice, and newlines print as " | ".
			if (b != null) Console.WriteLine(path + " [button" + (b.IsInteractable() ? "" : ", off") + "]: " + text.Replace("\n", " | "));
			else if (!string.IsNullOrEmpty(text) && !(g.transform.parent?.GetComponent<Button>() is Button pb && Label(pb) == text.Trim()))
				Console.WriteLine(path + ": " + text.Replace("\n", " | "));
		}
	}
}
