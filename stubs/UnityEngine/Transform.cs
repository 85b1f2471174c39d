// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, sibling order, local/world position, rotation, scale; UI rects.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - localPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			// A transform without a parent keeps its place, unlike Unity, where a root object's
			// sibling index orders it among the scene's root objects.
			if ((object)m_Parent == null) return;
			List<Transform> list = m_Parent.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// A path of child names separated by '/', inactive children included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if ((object)t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == m_Parent) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if ((object)m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = null;
			if ((object)p != null) Attach(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = (object)m_Parent == null ? new Vector3(1f, 1f, 1f) : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (gameObject.activeInHierarchy != was) Engine.ActiveChanged(gameObject, !was);
		}

		internal void Attach(Transform p)
		{
			m_Parent = p;
			p.children.Add(this);
		}

		internal virtual void CopyLocal(Transform src)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
		}

		// Swaps a GameObject's Transform for another (a RectTransform), keeping place, children and local values.
		internal static void Replace(Transform old, Transform t)
		{
			GameObject go = old.gameObject;
			t.CopyLocal(old);
			t.m_GameObject = go;
			go.components[0] = t;
			t.children = old.children;
			foreach (Transform c in t.children) c.m_Parent = t;
			if ((object)old.m_Parent != null)
			{
				t.m_Parent = old.m_Parent;
				List<Transform> list = old.m_Parent.children;
				list[list.IndexOf(old)] = t;
			}
			t.localPosition = old.m_LocalPosition;
			old.children = new List<Transform>();
			old.destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		private Vector2 m_AnchoredPosition;
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
		}

		// The pivot's place relative to the anchors' reference point in the parent rect.
		public override Vector3 localPosition
		{
			get
			{
				Vector2 a = AnchorReference();
				return new Vector3(m_AnchoredPosition.x + a.x, m_AnchoredPosition.y + a.y, m_LocalPosition.z);
			}
			set
			{
				Vector2 a = AnchorReference();
				m_AnchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
				m_LocalPosition.z = value.z;
			}
		}

		private Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if ((object)p == null) return Vector2.zero;
			Rect r = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(r.x + ax * r.width, r.y + ay * r.height);
		}

		// Size is sizeDelta plus the anchors' share of the parent's size.
		public Rect rect
		{
			get
			{
				Vector2 size = m_SizeDelta;
				RectTransform p = parent as RectTransform;
				if ((object)p != null)
				{
					Rect pr = p.rect;
					size = new Vector2(size.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width, size.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		internal override void CopyLocal(Transform src)
		{
			base.CopyLocal(src);
			RectTransform r = src as RectTransform;
			if ((object)r == null) return;
			m_AnchoredPosition = r.m_AnchoredPosition;
			m_SizeDelta = r.m_SizeDelta;
			m_AnchorMin = r.m_AnchorMin;
			m_AnchorMax = r.m_AnchorMax;
			m_Pivot = r.m_Pivot;
		}
	}
}
