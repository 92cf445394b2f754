// Stand-in for the Unity engine: UnityEngine.UI widgets and UnityEngine.Events (no drawing; state only).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public class Graphic : MonoBehaviour
	{
		Color _color = Color.white;
		Material _material;
		[NonSerialized] List<UIVertex> _vertices;
		public bool raycastTarget = true;
		public Color color { get => _color; set { _color = value; _vertices = null; } }
		public Material material => _material ??= new Material();
		public RectTransform rectTransform => (RectTransform)transform;
		// Rebuilt through OnFillVBO when first read after a change.
		public List<UIVertex> vertices { get { if (_vertices == null) { _vertices = new List<UIVertex>(); OnFillVBO(_vertices); } return _vertices; } }
		// Default geometry: one quad over the rect.
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			var r = rectTransform.rect;
			Color32 c = color;
			foreach (var (x, y) in new[] { (r.x, r.y), (r.x, r.y + r.height), (r.x + r.width, r.y + r.height), (r.x + r.width, r.y) })
				vbo.Add(new UIVertex { position = new Vector3(x, y, 0), color = c });
		}
	}

	/// <summary>
	/// Keeps the default single quad, where Unity's Text builds one quad per glyph.
	/// </summary>
	public class Text : Graphic
	{
		string _text = "";
		public string text { get => _text; set => _text = value ?? ""; }
	}

	public class Image : Graphic
	{
		float _fill = 1;
		public Sprite sprite;
		public float fillAmount { get => _fill; set => _fill = Math.Clamp(value, 0f, 1f); }
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Mask : MonoBehaviour { }
	public class Shadow : MonoBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public UnityEvent onClick = new UnityEvent();
		// Unity's rule: the own flag and every CanvasGroup above.
		public bool IsInteractable()
		{
			if (!interactable) return false;
			// The walk always goes up to the root, where Unity stops at a group set to ignore
			// parent groups.
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
			}
			return true;
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
	}

	public class GridLayoutGroup : MonoBehaviour { public Vector2 cellSize = new Vector2(100, 100); }
}

namespace UnityEngine
{
	public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true, blocksRaycasts = true; }
}
