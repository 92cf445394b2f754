// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, yields, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an == bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static Object Instantiate(Object original) => EngineHost.Instantiate(original);
		public static void Destroy(Object o) => EngineHost.Destroy(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// Marks the root of the whole hierarchy, where Unity acts only when given a root
			// object or a component on one.
			if (go != null) go.transform.root.gameObject.ddol = true;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t) => EngineHost.FindAll(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindAll(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type t) => EngineHost.FindAll(t).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, isAsset, ddol;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = EngineHost.assetMode;
			if (!isAsset) EngineHost.objects.Add(this);
			// Every object gets a RectTransform here, where Unity gives a plain Transform unless
			// UI needs one.
			transform = new RectTransform();
			EngineHost.Attach(this, transform);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => !isAsset && !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => EngineHost.SetActive(this, value);
		public T AddComponent<T>() where T : Component => (T)EngineHost.AddComponent(this, typeof(T));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
		// Depth first, skipping inactive objects.
		public T GetComponentInChildren<T>()
		{
			if (!active) return default;
			var c = comps.OfType<T>().FirstOrDefault();
			for (int i = 0; c == null && i < transform.children.Count; i++) c = transform.children[i].gameObject.GetComponentInChildren<T>();
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool deferred, awoken, on, started, dying;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled { get => _enabled; set { if (_enabled != value) { _enabled = value; EngineHost.Refresh(this); } } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) { foreach (var r in EngineHost.routines) if (r.owner == (object)this && r.root == routine) r.done = true; }
		public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Inv { mb = this, m = methodName, due = Time.timeD + time });
		public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.mb == (object)this);
	}

	public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame { }
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, eof;
		internal int frame;
		internal double time;
		internal WWW www;
		internal Coroutine sub;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
