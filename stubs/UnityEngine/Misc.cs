// Stand-in for the Unity engine: Time, Input, Application, Screen, Debug, Shader, assets, Camera, renderers, particles, audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD, levelStart;
		public static float time => (float)timeD;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime => frameCount * EngineHost.Step;
		public static float realtimeSinceStartup => frameCount * EngineHost.Step;
		public static float timeSinceLevelLoad => (float)(timeD - levelStart);
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		internal static void Reset() { timeD = levelStart = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0; }
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = EngineHost.Step;
			deltaTime = EngineHost.Step * timeScale;
			timeD += deltaTime;
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
		public static Vector3 acceleration => new Vector3(EngineHost.tilt, 0, 0);
	}

	public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxPlayer }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static void LoadLevel(string name) => EngineHost.RequestLevel(name);
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static void Quit() => Console.WriteLine("Application.Quit");
	}

	public static class Screen
	{
		public static int width => 800;
		public static int height => 480;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e) => EngineHost.LogException(e);
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out var i)) ids[name] = i = ids.Count + 1; return i; }
		public static void SetGlobalTexture(string name, Texture t) { }
		public static void SetGlobalTexture(int id, Texture t) { }
		public static void WarmupAllShaders() { }
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material m) { color = m.color; mainTexture = m.mainTexture; shader = m.shader; name = m.name; props = new Dictionary<int, object>(m.props); }
		public void SetFloat(string name, float v) => props[Shader.PropertyToID(name)] = v;
		public void SetFloat(int id, float v) => props[id] = v;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => props.TryGetValue(id, out var v) && v is float f ? f : 0;
		public void SetTexture(string name, Texture t) => props[Shader.PropertyToID(name)] = t;
		public void SetTexture(int id, Texture t) => props[id] = t;
		public Texture GetTexture(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) ? v as Texture : null;
		public void SetColor(string name, Color c) => props[Shader.PropertyToID(name)] = c;
		public Color GetColor(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) && v is Color c ? c : default;
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
		public void Apply() { }
	}
	public class Cubemap : Texture { }
	public class Sprite : Object { public Texture2D texture; }
	public class Mesh : Object { }
	public class AudioClip : Object { public float length; }
	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text ?? ""; }
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
	}
	public class TouchScreenKeyboard { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public float aspect => (float)Screen.width / Screen.height;
		static bool Live(Component c) => c is Camera k && !k.destroyed && k._enabled && k.go.activeInHierarchy;
		public static Camera main => (Camera)(EngineHost.comps.FirstOrDefault(c => Live(c) && c.CompareTag("MainCamera")) ?? EngineHost.comps.FirstOrDefault(Live));
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var r = Transform.Inv(transform.rotation) * (p - transform.position);
			float h = 2f * Math.Max(r.z, 0.01f) * (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Vector3(0.5f + r.x / (h * aspect), 0.5f + r.y / h, r.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats;
		public Material material
		{
			get { if (mats == null || mats.Length == 0) mats = new[] { new Material() }; return mats[0]; }
			set { if (mats == null || mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material sharedMaterial { get => material; set => material = value; }
		public Material[] materials { get => mats ??= new[] { new Material() }; set => mats = value; }
		public Material[] sharedMaterials { get => materials; set => materials = value; }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
	public class TextMesh : Component { public string text = ""; public Color color = Color.white; public int fontSize; }

	public class Collider : Component { public bool enabled = true, isTrigger; }
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class Rigidbody : Component { public Vector3 velocity; public bool isKinematic, useGravity = true; }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public int emittedCount;
		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.isPlaying = true; }
		public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.isPlaying = false; }
		public void Emit(int count) => emittedCount += count;
		public void Clear(bool withChildren = true) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
