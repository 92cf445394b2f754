// Stand-in for the Unity engine: Time, Input, Application, Debug, Shader, assets, Camera, renderers, particles, audio.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD;
		internal static int frameCount;
		public static float time => (float)timeD;
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Counts simulated frames times the step, where Unity reads the real clock, untouched by
		/// timeScale.
		/// </summary>
		public static float realtimeSinceStartup => frameCount * EngineHost.Step;
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// The clock goes on across boots, so a static timestamp kept from an earlier boot in the same process never lies ahead.
		internal static void Reset() { deltaTime = 0; timeScale = 1; }
		internal static void Advance()
		{
			frameCount++;
			deltaTime = EngineHost.Step * timeScale;
			timeD += deltaTime;
		}
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
		public static Vector3 acceleration => new Vector3(EngineHost.tilt, 0, 0);
	}

	public static class Application
	{
		public static void LoadLevel(string name) => EngineHost.RequestLevel(name);
		/// <summary>
		/// Only prints the URL, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static void Quit() => Console.WriteLine("Application.Quit");
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		internal static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public class Shader : Object
	{
		public static int PropertyToID(string name) => name.GetHashCode();
		public static void SetGlobalTexture(string name, Texture t) { }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public void SetFloat(int id, float v) { }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Cubemap : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class TextAsset : Object
	{
		public string text { get; }
		internal TextAsset(string text) { this.text = text; }
	}
	public class TouchScreenKeyboard { }

	public class Camera : Behaviour
	{
		static bool Live(Component c) => c is Camera k && !k.destroyed && k._enabled && k.go.activeInHierarchy;
		/// <summary>
		/// Takes the first live camera of any kind, where Unity returns only one tagged MainCamera.
		/// </summary>
		public static Camera main => (Camera)EngineHost.comps.FirstOrDefault(Live);
		// A 60 degree vertical field of view over the 800 x 480 screen.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var r = Transform.Inv(transform.rotation) * (p - transform.position);
			float h = 2f * Math.Max(r.z, 0.01f) * (float)Math.Tan(Math.PI / 6);
			return new Vector3(0.5f + r.x / (h * Screen.width / Screen.height), 0.5f + r.y / h, r.z);
		}
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material => mat ??= new Material();
	}
	public class TextMesh : Component { public string text = ""; }

	public class BoxCollider : Component { }
	public class Rigidbody : Component { }

	public class ParticleSystem : Component
	{
		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
		public void Emit(int count) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Sets the flag only, so no sound plays and, unlike Unity, isPlaying stays true after a
		/// one-shot clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	static class Screen
	{
		internal const int width = 800, height = 480;
	}
}
