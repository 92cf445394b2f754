// Stand-in for the Unity engine: the host that builds scenes, runs frames, lifecycle, coroutines and placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const float Step = 1f / 30f;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal class Inv { public MonoBehaviour mb; public string m; public double due; }

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<Inv> invokes = new List<Inv>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Object> destroys = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static List<Component> deferred;   // set while a scene or a prefab copy is being built
		internal static bool assetMode;             // set while a prefab template is read from Resources
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
		internal static float tilt;
		static string pendingLevel;
		public static int ExceptionCount;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static IEnumerable<GameObject> Objects => objects.ToArray();
		public static string PathOf(GameObject go)
		{
			var p = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}
		public static void PressKey(KeyCode key) => keysNext.Add(key);
		public static void SetTilt(float x) => tilt = x;
		public static void Fill(Component c) => FillFields(c);
		public static void LogException(Exception e)
		{
			ExceptionCount++;
			Console.WriteLine(e.GetType().FullName + ": " + e.Message);
			foreach (var l in (e.StackTrace ?? "").Split('\n'))
				if (!l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")) Console.WriteLine(l.TrimEnd());
		}

		public static void Boot(string scene)
		{
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			deferred = null;
			// OnDisable runs, so the old world leaves no handlers on static events.
			foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
			objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
			assetMode = false; pendingLevel = null; tilt = 0;
			keysDown.Clear(); keysNext.Clear();
			Time.Reset();
			Random.InitState(1);
			PlayerPrefs.Load();
			Resources.cache.Clear();
			WWW.map = null;
			LoadScene(scene);
			Frame();
		}

		public static void Frame()
		{
			Time.Advance();
			(keysDown, keysNext) = (keysNext, keysDown);
			keysNext.Clear();
			var snap = comps.ToArray();
			foreach (var c in snap)
				if (c.on && !c.started && !c.destroyed) { c.started = true; Call(c, "Start"); }
			// Unity also sends FixedUpdate and OnGUI every frame, but this loop sends only Start,
			// Update and LateUpdate, besides coroutines and Invoke calls.
			foreach (var c in snap) if (c.on && c.started && !c.destroyed) Call(c, "Update");
			foreach (var co in routines.ToArray())
				if (!co.done && !co.eof && Time.frameCount >= co.frame && Time.timeD + 1e-6 >= co.time && (co.www == null || co.www.isDone)) Resume(co);
			foreach (var i in invokes.ToArray())
			{
				if (Time.timeD + 1e-6 < i.due || !invokes.Remove(i) || i.mb.destroyed) continue;
				if (Method(i.mb.GetType(), i.m) == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.m + " couldn't be called.");
				else Call(i.mb, i.m);
			}
			foreach (var c in snap) if (c.on && c.started && !c.destroyed) Call(c, "LateUpdate");
			foreach (var co in routines.ToArray()) if (co.eof && !co.done) { co.eof = false; Resume(co); }
			while (destroys.Count > 0)
			{
				var d = destroys.ToArray();
				destroys.Clear();
				foreach (var o in d) DestroyNow(o);
			}
			if (pendingLevel != null)
			{
				var n = pendingLevel; pendingLevel = null;
				foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.ddol) DestroyNow(go);
				LoadScene(n);
			}
			routines.RemoveAll(r => r.done);
		}

		public static void Wait(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / Step - 1e-3); n > 0; n--) Frame();
		}

		// The host sends the app to the background (true) or brings it back (false).
		public static void ApplicationPause(bool paused)
		{
			foreach (var c in comps.ToArray())
			{
				var m = c.on && !c.destroyed ? c.GetType().GetMethod("OnApplicationPause", All & ~BindingFlags.DeclaredOnly) : null;
				try { m?.Invoke(c, new object[] { paused }); }
				catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			}
		}

		internal static void RequestLevel(string name) => pendingLevel = name;

		static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered"); return; }
			var list = deferred = new List<Component>();
			try { build(); } catch (Exception e) { LogException(e); }
			Finish(list);
		}

		// Placeholders first (the list grows with them), then Awake/OnEnable in creation order.
		static void Finish(List<Component> list)
		{
			for (int i = 0; i < list.Count; i++) if (!list[i].destroyed) FillFields(list[i]);
			deferred = null;
			foreach (var c in list) c.deferred = false;
			foreach (var c in list) Refresh(c);
		}

		// ---- lifecycle ----
		static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var x = t; m == null && x != null && x != typeof(MonoBehaviour) && x != typeof(Component); x = x.BaseType)
				m = x.GetMethods(All).FirstOrDefault(k => k.Name == name && k.GetParameters().Length == 0);
			return methods[(t, name)] = m;
		}

		static void Call(Component c, string name)
		{
			var m = Method(c.GetType(), name);
			if (m == null) return;
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (Exception e) { LogException(e); }
		}

		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.deferred || c.go.isAsset) return;
			if (!c.awoken && !c.dying)
			{
				if (!c.go.activeInHierarchy) return;
				c.awoken = true;
				Call(c, "Awake");
			}
			bool want = !c.dying && !c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b._enabled);
			if (want && !c.on) { c.on = true; Call(c, "OnEnable"); }
			else if (!want && c.on) { c.on = false; Call(c, "OnDisable"); }
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.comps.Add(c);
			if (go.isAsset) return;
			comps.Add(c);
			if (deferred != null) { c.deferred = true; deferred.Add(c); }
			else Refresh(c);
		}

		internal static Component AddComponent(GameObject go, Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			Attach(go, c);
			return c;
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.active == value) return;
			bool before = go.activeInHierarchy;
			go.active = value;
			if (before != go.activeInHierarchy) HierarchyChanged(go);
		}

		static void HierarchyChanged(GameObject go)
		{
			if (!go.activeInHierarchy) foreach (var r in routines) if (r.owner.go == go) r.done = true;
			foreach (var c in go.comps.ToArray()) Refresh(c);
			foreach (var t in go.transform.children.ToArray()) if (t.go.active) HierarchyChanged(t.go);
		}

		internal static void SetParent(Transform t, Transform p, bool stay)
		{
			for (var x = p; x != null; x = x._parent) if (x == t) return;
			bool before = t.go.activeInHierarchy;
			Vector3 wp = t.position, ws = t.lossyScale;
			Quaternion wr = t.rotation;
			t._parent?.children.Remove(t);
			t._parent = p;
			p?.children.Add(t);
			if (stay) { t.position = wp; t.rotation = wr; t.localScale = p == null ? ws : Transform.Div(ws, p.lossyScale); }
			if (before != t.go.activeInHierarchy) HierarchyChanged(t.go);
		}

		internal static IEnumerable<Object> FindAll(Type t)
		{
			return comps.Where(c => !c.destroyed && t.IsInstanceOfType(c) && c.go.activeInHierarchy).ToArray();
		}

		// ---- destroy ----
		internal static void Destroy(Object o)
		{
			if (!(o is null) && !o.destroyed) destroys.Add(o);
		}

		/// <summary>
		/// Unity calls OnDestroy on each destroyed component that had been awoken, but this
		/// teardown only sends OnDisable through Refresh and never calls OnDestroy.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed || (o as GameObject)?.isAsset == true) return;
			var all = new List<GameObject>();
			if (o is Component k)
			{
				k.dying = true; Refresh(k);
				k.destroyed = true; k.go.comps.Remove(k);
			}
			else
			{
				var go = (GameObject)o;
				Collect(go, all);
				foreach (var g in all) foreach (var c in g.comps.ToArray()) { c.dying = true; Refresh(c); }
				foreach (var g in all) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
				go.transform._parent?.children.Remove(go.transform);
				go.transform._parent = null;
				objects.RemoveAll(g => g.destroyed);
			}
			foreach (var r in routines) if (r.owner.destroyed) r.done = true;
			invokes.RemoveAll(i => i.mb.destroyed);
			comps.RemoveAll(c => c.destroyed);
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (var t in g.transform.children) Collect(t.go, all);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
		{
			if (e == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine { owner = mb, root = e };
			if (mb.destroyed || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push(e);
			routines.Add(co);
			Resume(co);
			return co;
		}

		static void Resume(Coroutine co)
		{
			while (!co.done)
			{
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { LogException(x); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator sub) { co.stack.Push(sub); continue; }
				co.frame = Time.frameCount + 1; co.time = 0; co.www = null;
				if (y is WaitForSeconds w) co.time = Time.timeD + w.seconds;
				else if (y is WaitForEndOfFrame) co.eof = true;
				else if (y is WWW www) co.www = www;
				return;
			}
		}

		// ---- Instantiate: a copy of a GameObject tree (live or a prefab template) ----
		internal static Object Instantiate(Object orig)
		{
			if (!(orig is GameObject src) || src.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			bool outer = deferred == null;
			var list = outer ? deferred = new List<Component>() : deferred;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = CloneTree(src, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var (s, d) in pairs) CopyFields(s, d, map);
			if (outer) Finish(list);
			return root;
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name) { active = s.active };
			g.transform.CopyFrom(s.transform);
			map[s] = g; map[s.transform] = g.transform;
			foreach (var c in s.comps)
				if (!(c is Transform)) { var d = AddComponent(g, c.GetType()); map[c] = d; pairs.Add((c, d)); }
			foreach (var t in s.transform.children)
			{
				var ch = CloneTree(t.go, map, pairs).transform;
				ch._parent = g.transform;
				g.transform.children.Add(ch);
			}
			return g;
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool SerClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
			&& !(t.Namespace ?? "").StartsWith("System") && t.IsDefined(typeof(SerializableAttribute), false);
		static bool Serialized(FieldInfo f) => f.IsPublic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute));

		/// <summary>
		/// Unity's Instantiate copies what its serializer keeps, including private fields marked
		/// SerializeField. This copy takes only public writable fields of game types. It passes on
		/// values it cannot copy, such as delegates and dictionaries, as the same reference, so the
		/// clone shares them with the source.
		/// </summary>
		static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(All))
					if (IsEngine(t) ? !f.IsDefined(typeof(NonSerializedAttribute)) : Serialized(f)) f.SetValue(d, Map(f.GetValue(s), map));
			if (s is Behaviour bs) ((Behaviour)d)._enabled = bs._enabled;
		}

		static object Map(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Object) return v;
			var t = v.GetType();
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList l && IsList(t))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var x in l) nl.Add(Map(x, map));
				return nl;
			}
			if (!SerClass(t)) return v;
			var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			map[v] = n;
			for (var x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (var f in x.GetFields(All))
					if (IsEngine(x) || Serialized(f)) f.SetValue(n, Map(f.GetValue(v), map));
			return n;
		}

		// ---- placeholders ----
		static void FillFields(Component c)
		{
			for (var t = c.GetType(); t != null && !IsEngine(t); t = t.BaseType)
				foreach (var f in t.GetFields(All)) FillField(c, f, () => c.transform, c, 0);
		}

		/// <summary>
		/// Unity leaves an unassigned object-reference field null, but this stub fills it. A
		/// GameObject, Transform or engine-component field gets a child of the owner named after
		/// the field, made when none exists. A component field of a game type gets the first live
		/// component of that type, looked for under the same root first.
		/// </summary>
		static void FillField(object owner, FieldInfo f, Func<Transform> under, Component origin, int depth)
		{
			if (!Serialized(f)) return;
			var ft = f.FieldType;
			var v = f.GetValue(owner);
			if (v != null && !(SerClass(ft) && !IsEngine(ft))) return;
			if (typeof(Object).IsAssignableFrom(ft))
			{
				object nv = null;
				if (ft == typeof(GameObject)) nv = Child(under(), f.Name).gameObject;
				else if (typeof(Transform).IsAssignableFrom(ft)) nv = Child(under(), f.Name);
				else if (!typeof(Component).IsAssignableFrom(ft) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || ft == typeof(Component)) return;
				else if (IsEngine(ft)) { var ch = Child(under(), f.Name); nv = ch.gameObject.GetComponent(ft) ?? Placeholder(ch.gameObject, ft); }
				else
				{
					var root = origin.transform.root;
					nv = comps.FirstOrDefault(x => !x.destroyed && ft.IsInstanceOfType(x) && x.transform.root == root)
						?? comps.FirstOrDefault(x => !x.destroyed && ft.IsInstanceOfType(x));
				}
				if (nv != null) f.SetValue(owner, nv);
			}
			else if (ft == typeof(string)) f.SetValue(owner, "");
			else if (ft.IsArray) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
			else if (IsList(ft)) f.SetValue(owner, Activator.CreateInstance(ft));
			else if (SerClass(ft) && depth < 5 && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				if (v == null) f.SetValue(owner, v = Activator.CreateInstance(ft, true));
				if (IsEngine(ft)) return;
				Transform holder = null;
				Func<Transform> h = () => holder ??= Child(under(), f.Name);
				for (var x = ft; x != null && x != typeof(object); x = x.BaseType)
					foreach (var g in x.GetFields(All)) FillField(v, g, h, origin, depth + 1);
			}
		}

		static Transform Child(Transform under, string name)
		{
			var t = under.children.FirstOrDefault(c => c.name == name);
			if (t != null) return t;
			var g = new GameObject(name);
			SetParent(g.transform, under, false);
			return g.transform;
		}

		static Component Placeholder(GameObject g, Type t)
		{
			var c = AddComponent(g, t);
			if (c is ScrollRect sr && sr.content == null) sr.content = (RectTransform)Child(g.transform, "content");
			return c;
		}
	}
}
