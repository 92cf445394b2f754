// Stand-in for the Unity engine: Time, Input, Application, Screen, Debug, Shader, assets, Camera, renderers, particles, audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD;
		public static float time => (float)timeD;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup => frameCount * EngineHost.Step;
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		// The clock goes on across boots, so a static timestamp kept from an earlier boot in the same process never lies ahead.
		internal static void Reset() { deltaTime = unscaledDeltaTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = EngineHost.Step;
			deltaTime = EngineHost.Step * timeScale;
			timeD += deltaTime;
		}
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
		public static Vector3 acceleration => new Vector3(EngineHost.tilt, 0, 0);
	}

	public static class Application
	{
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
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out var i)) ids[name] = i = ids.Count + 1; return i; }
		public static void SetGlobalTexture(string name, Texture t) { }
		public static void SetGlobalTexture(int id, Texture t) { }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public void SetFloat(string name, float v) => props[Shader.PropertyToID(name)] = v;
		public void SetFloat(int id, float v) => props[id] = v;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => props.TryGetValue(id, out var v) && v is float f ? f : 0;
		public void SetTexture(string name, Texture t) => props[Shader.PropertyToID(name)] = t;
		public void SetTexture(int id, Texture t) => props[id] = t;
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Cubemap : Texture { }
	public class Sprite : Object { }
	public class Mesh : Object { }
	public class AudioClip : Object { }
	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text ?? ""; }
	}
	public class TouchScreenKeyboard { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float aspect => (float)Screen.width / Screen.height;
		static bool Live(Component c) => c is Camera k && !k.destroyed && k._enabled && k.go.activeInHierarchy;
		public static Camera main => (Camera)EngineHost.comps.FirstOrDefault(Live);
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var r = Transform.Inv(transform.rotation) * (p - transform.position);
			float h = 2f * Math.Max(r.z, 0.01f) * (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Vector3(0.5f + r.x / (h * aspect), 0.5f + r.y / h, r.z);
		}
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
		public Material[] materials { get => mats ??= new[] { new Material() }; set => mats = value; }
	}
	public class MeshRenderer : Renderer { }
	public class TextMesh : Component { public string text = ""; }

	public class BoxCollider : Component { }
	public class Rigidbody : Component { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int emittedCount;
		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.isPlaying = true; }
		public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.isPlaying = false; }
		public void Emit(int count) => emittedCount += count;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) { }
	}
}
