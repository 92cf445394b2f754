// Stand-in for the Unity engine: Resources (prefab JSON, text files), JsonUtility and PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Loads only GameObjects by this path, where Unity's untyped Load returns whatever asset
		/// is stored there.
		/// </summary>
		public static Object Load(string path) => Load<GameObject>(path);
		// A GameObject is the prefab in Resources/<path>.json; a TextAsset is the text of <path>.json or <path>.txt.
		public static T Load<T>(string path) where T : Object
		{
			// Types other than GameObject and TextAsset always come back null here, while Unity
			// also loads textures, sprites, audio clips and other assets.
			string key = typeof(T).Name + ":" + path, b = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!cache.TryGetValue(key, out var o))
			{
				string file = File.Exists(b + ".json") ? b + ".json" : typeof(T) == typeof(TextAsset) && File.Exists(b + ".txt") ? b + ".txt" : null;
				if (file != null && typeof(T) == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(file));
				else if (file != null && typeof(T) == typeof(GameObject)) o = Build(JObject.Parse(File.ReadAllText(file)), Path.GetFileName(path));
				cache[key] = o;
			}
			return o as T;
		}

		// A prefab template: objects outside the world, copied by Instantiate.
		static GameObject Build(JObject j, string name)
		{
			bool was = EngineHost.assetMode;
			EngineHost.assetMode = true;
			try
			{
				var todo = new List<(Component, JObject)>();
				var root = Node(j, null, name, todo);
				foreach (var (c, fields) in todo)
					foreach (var p in fields.Properties()) SetMember(c, p.Name, p.Value, root);
				return root;
			}
			finally { EngineHost.assetMode = was; }
		}

		static GameObject Node(JObject j, Transform parent, string name, List<(Component, JObject)> todo)
		{
			var go = new GameObject((string)j["name"] ?? name);
			if (parent != null) { go.transform._parent = parent; parent.children.Add(go.transform); }
			go.active = (bool?)j["active"] ?? true;
			var t = go.transform;
			if (j["position"] != null) t.localPosition = (Vector3)Conv(j["position"], typeof(Vector3), t.localPosition, null);
			if (j["components"] is JObject cs)
				foreach (var p in cs.Properties())
				{
					var ct = FindType(p.Name);
					if (ct == null) { Debug.LogError("Prefab " + name + ": unknown component " + p.Name); continue; }
					todo.Add((EngineHost.AddComponent(go, ct), (JObject)p.Value));
				}
			if (j["children"] is JArray ch)
				foreach (var x in ch.OfType<JObject>()) Node(x, go.transform, "GameObject", todo);
			return go;
		}

		static void SetMember(object target, string name, JToken v, GameObject root)
		{
			var t = target.GetType();
			FieldInfo f = null;
			for (var x = t; f == null && x != null; x = x.BaseType) f = x.GetField(name, Any | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, Conv(v, f.FieldType, f.GetValue(target), root)); return; }
			var p = t.GetProperty(name, Any);
			if (p != null && p.CanWrite) p.SetValue(target, Conv(v, p.PropertyType, p.CanRead ? p.GetValue(target) : null, root));
			else Debug.LogError(t.Name + " has no field " + name);
		}

		static object Conv(JToken v, Type t, object cur, GameObject root)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				var s = (string)v;
				if (s.StartsWith("@"))
				{
					var tr = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
					if (tr == null) Debug.LogError("Prefab " + root.name + ": no object " + s);
					return Cast(tr?.gameObject, t);
				}
				if (s.StartsWith("$")) return Cast(Load<GameObject>(s.Substring(1)), t);
				return null;
			}
			if (t.IsArray)
			{
				var et = t.GetElementType();
				var a = Array.CreateInstance(et, v.Count());
				int i = 0;
				foreach (var x in v) a.SetValue(Conv(x, et, null, root), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in v) l.Add(Conv(x, et, null, root));
				return l;
			}
			if (v is JArray ja && t.IsValueType && !t.IsPrimitive && !t.IsEnum)
			{
				var o = cur ?? Activator.CreateInstance(t);
				var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken).ToArray();
				for (int i = 0; i < ja.Count && i < fs.Length; i++) fs[i].SetValue(o, ja[i].ToObject(fs[i].FieldType));
				return o;
			}
			if (v is JObject jo && t != typeof(string) && !t.IsPrimitive)
			{
				var o = cur ?? (t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true));
				foreach (var p in jo.Properties()) SetMember(o, p.Name, p.Value, root);
				return o;
			}
			return v.ToObject(t, JsonUtility.serializer);
		}

		static object Cast(Object o, Type t)
		{
			if (o is GameObject g && !t.IsInstanceOfType(g))
				return typeof(Transform).IsAssignableFrom(t) ? g.transform : typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
			return t.IsInstanceOfType(o) ? o : null;
		}

		// Component types by simple name: the game's (global namespace) first, then the engine's.
		static Type FindType(string n)
		{
			if (!types.TryGetValue(n, out var t))
				types[n] = t = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Component).Assembly.GetName().Name))
					.SelectMany(a => a.GetTypes()).Where(x => x.Name == n && typeof(Component).IsAssignableFrom(x)).OrderBy(x => x.Namespace != null).FirstOrDefault();
			return t;
		}
	}

	public static class JsonUtility
	{
		// Unity's rules: public fields, no properties, no [NonSerialized].
		class Fields : DefaultContractResolver
		{
			/// <summary>
			/// Leaves out private fields marked SerializeField, which Unity's JsonUtility writes,
			/// and does not require nested types to be marked Serializable as Unity does.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				var l = new List<MemberInfo>();
				for (var x = t; x != null && x != typeof(object); x = x.BaseType)
					l.InsertRange(0, x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))
							&& !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				return l;
			}
		}
		internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields() };
		internal static readonly JsonSerializer serializer = JsonSerializer.Create(settings);
		public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string file;
		internal static void Load()
		{
			var dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
			if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppContext.BaseDirectory, "prefs");
			file = Path.Combine(dir, "playerprefs.json");
			data = new Dictionary<string, object>();
			if (File.Exists(file))
				foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
					data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
		}
		static Dictionary<string, object> D { get { if (data == null) Load(); return data; } }
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { D[key] = value; Save(); }
		public static void SetFloat(string key, float value) { D[key] = value; Save(); }
		public static void SetString(string key, string value) { D[key] = value ?? ""; Save(); }
		/// <summary>
		/// Each set rewrites the whole file at once, where Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonConvert.SerializeObject(data, Formatting.Indented));
		}
	}
}
