// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world placement, anchors).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		internal Transform root => _parent == null ? this : _parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) => EngineHost.SetParent(this, p, worldPositionStays);
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		internal Vector3 TransformPoint(Vector3 v) { var p = localPosition + localRotation * Mul(localScale, v); return _parent == null ? p : _parent.TransformPoint(p); }
		internal Vector3 InverseTransformPoint(Vector3 v) { var p = _parent == null ? v : _parent.InverseTransformPoint(v); return Div(Inv(localRotation) * (p - localPosition), localScale); }
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Inv(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies scales axis by axis and ignores rotations between levels, which Unity's
		/// lossyScale takes into account.
		/// </summary>
		internal Vector3 lossyScale => _parent == null ? localScale : Mul(_parent.lossyScale, localScale);

		internal virtual void CopyFrom(Transform s) { localPosition = s.localPosition; localRotation = s.localRotation; localScale = s.localScale; }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// anchoredPosition is a plain field here, where in Unity setting it moves the object's
		/// localPosition.
		/// </summary>
		public Vector2 sizeDelta = new Vector2(100, 100), anchoredPosition;

		// Roots are screen-sized; a child is its sizeDelta plus the anchored share of its parent's rect; the pivot is the centre.
		public Rect rect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				if (_parent is RectTransform p)
				{
					var pr = p.rect;
					w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width;
					h = sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height;
				}
				return new Rect(-w / 2, -h / 2, w, h);
			}
		}
		internal override void CopyFrom(Transform s)
		{
			base.CopyFrom(s);
			if (s is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition; }
		}
	}
}
