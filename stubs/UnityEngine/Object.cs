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
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";
		internal Object Copy() => (Object)MemberwiseClone();

		public static Object Instantiate(Object original) => EngineHost.Instantiate(original, null);
		public static Object Instantiate(Object original, Transform parent) => EngineHost.Instantiate(original, parent);
		public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Instantiate(original, parent);
		public static void Destroy(Object o) => EngineHost.Destroy(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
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

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = EngineHost.assetMode;
			if (!isAsset) EngineHost.objects.Add(this);
			transform = new RectTransform();
			EngineHost.Attach(this, transform);
		}
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => !isAsset && !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => EngineHost.SetActive(this, value);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => EngineHost.AddComponent(this, t);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, bool all, List<T> l)
		{
			if (!all && !g.active) return;
			l.AddRange(g.comps.OfType<T>());
			foreach (var c in g.transform.children) Collect(c.gameObject, all, l);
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
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled { get => _enabled; set { if (_enabled != value) { _enabled = value; EngineHost.Refresh(this); } } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, routine);
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);
		public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Inv { mb = this, m = methodName, due = Time.timeD + time });
		public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.mb == (object)this);
		public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.mb == (object)this && i.m == methodName);
		public bool IsInvoking() => EngineHost.invokes.Any(i => i.mb == (object)this);
		public bool IsInvoking(string methodName) => EngineHost.invokes.Any(i => i.mb == (object)this && i.m == methodName);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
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

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
